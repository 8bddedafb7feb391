namespace Gartevik.Core.Animations.Base
{
    /// <summary>
    /// The EasingType-enum
    /// </summary>
    /// <remarks>
    /// As Xamarin.Forms.Easing is a sealed class, it can't be used as a
    /// BindableProperty in XAML
    /// </remarks>
    public enum EasingType
    {
        /// <summary>
        /// Used in place of Xamarin.Forms.Easing; FadeToAnimation converts it with
        /// EasingHelper.GetEasing.
        /// </summary>
        BounceIn,
        BounceOut,
        CubicIn,
        CubicInOut,
        CubicOut,
        Linear,
        SinIn,
        SinInOut,
        SinOut,
        SpringIn,
        SpringOut,
    }
}
