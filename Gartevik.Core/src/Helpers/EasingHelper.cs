/*
 * Maps the XAML-friendly EasingType onto Xamarin.Forms easing functions: GetEasing returns the
 * Easing of the same name from one switch, so a new EasingType value needs its own case here.
 */
using Gartevik.Core.Animations.Base;
using Xamarin.Forms;

namespace Gartevik.Core.Helpers
{
    /// <summary>
    /// Turns the XAML-friendly EasingType into the Xamarin.Forms easing function.
    /// </summary>
    public static class EasingHelper
    {
        public static Easing GetEasing(EasingType type)
        {
            switch (type)
            {
                case EasingType.BounceIn: return Easing.BounceIn;
                case EasingType.BounceOut: return Easing.BounceOut;
                case EasingType.CubicIn: return Easing.CubicIn;
                case EasingType.CubicInOut: return Easing.CubicInOut;
                case EasingType.CubicOut: return Easing.CubicOut;
                case EasingType.SinIn: return Easing.SinIn;
                case EasingType.SinInOut: return Easing.SinInOut;
                case EasingType.SinOut: return Easing.SinOut;
                case EasingType.SpringIn: return Easing.SpringIn;
                case EasingType.SpringOut: return Easing.SpringOut;
                // An EasingType value without its own case, or an undefined integer cast to the
                // enum, falls back to Easing.Linear instead of throwing.
                default: return Easing.Linear;
            }
        }
    }
}
