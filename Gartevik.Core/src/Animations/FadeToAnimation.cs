/*
 * Fades the Target view to Opacity over Duration with the easing chosen by Easing, and on reset
 * sets its opacity to 0 instantly (zero length, no easing). Both throw if Target is unset, so it
 * must be assigned first, directly or by a StoryBoard.
 */
using System;
using System.Threading.Tasks;
using Gartevik.Core.Animations.Base;
using Gartevik.Core.Helpers;
using Xamarin.Forms;

namespace Gartevik.Core.Animations
{
    /// <summary>
    /// Fading Animation
    /// </summary>
    public class FadeToAnimation : AnimationBase
    {

        #region Properties

        /// <summary>
        /// Defaults to 0.0, so an animation with no Opacity set fades the view out.
        /// </summary>
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(FadeToAnimation), 0.0, propertyChanged: (bindable, oldValue, newValue) => ((FadeToAnimation)bindable).Opacity = (double)newValue);

        /// <summary>
        /// The Fade Opacity
        /// </summary>
        /// <remarks>
        /// Must be between 0 (transparant) and 1 (opaque)
        /// </remarks>
        public double Opacity
        {
            get => (double)GetValue(OpacityProperty);
            set => SetValue(OpacityProperty, value);
        }

        #endregion

        #region Methods

        protected override Task BeginAnimation()
        {
            if (Target == null)
            {
                throw new NullReferenceException("Null Target property.");
            }

            // FadeTo takes its length as an unsigned millisecond count, hence the uint conversion
            // of Duration.
            return Target.FadeTo(Opacity, System.Convert.ToUInt32(Duration), EasingHelper.GetEasing(Easing));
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
