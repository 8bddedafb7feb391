using System;
using System.Threading.Tasks;
using Gartevik.Core.Animations.Base;
using Gartevik.Core.Helpers;
using Xamarin.Forms;

namespace Gartevik.Core.Animations
{
    /// <summary>
    /// Fades the target in from transparent while it slides into place, moving up or down.
    /// </summary>
    public class FadeInAnimation : AnimationBase
    {
        /// <summary>
        /// Distance, in device-independent units, that the target slides.
        /// </summary>
        const double SlideDistance = 25;

        public enum FadeDirection
        {
            Up,
            Down
        }

        #region Properties

        public static readonly BindableProperty DirectionProperty = BindableProperty.Create(nameof(Direction), typeof(FadeDirection), typeof(FadeInAnimation), FadeDirection.Up);

        /// <summary>
        /// Up slides the target up into place (it starts below it); Down starts above it.
        /// </summary>
        public FadeDirection Direction
        {
            get => (FadeDirection)GetValue(DirectionProperty);
            set => SetValue(DirectionProperty, value);
        }

        #endregion

        #region Methods

        protected override Task BeginAnimation()
        {
            if (Target == null)
            {
                throw new NullReferenceException("Null Target property.");
            }

            var length = Convert.ToUInt32(Duration);
            var easing = EasingHelper.GetEasing(Easing);

            Target.Opacity = 0;
            Target.TranslationY = Direction == FadeDirection.Up ? SlideDistance : -SlideDistance;

            return Task.WhenAll(Target.FadeTo(1, length, easing), Target.TranslateTo(Target.TranslationX, 0, length, easing));
        }

        protected override Task ResetAnimation()
        {
            if (Target == null)
            {
                throw new NullReferenceException("Null Target property.");
            }

            return Target.FadeTo(0, 0, null);
        }

        #endregion
    }
}
