using System;
using System.Threading.Tasks;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;

namespace Gartevik.Core.Animations.Base
{
    /// <summary>
    /// Base of the XAML animations: a target element, a duration in milliseconds (text, so XAML
    /// and code can set it as "1500") and an easing. Begin runs the animation, Reset puts the
    /// target back to where the animation starts.
    /// </summary>
    public abstract class AnimationBase : BindableObject
    {
        #region Properties

        public static readonly BindableProperty TargetProperty = BindableProperty.Create(nameof(Target), typeof(VisualElement), typeof(AnimationBase), null);

        /// <summary>
        /// The element the animation moves.
        /// </summary>
        public VisualElement Target
        {
            get => (VisualElement)GetValue(TargetProperty);
            set => SetValue(TargetProperty, value);
        }

        public static readonly BindableProperty DurationProperty = BindableProperty.Create(nameof(Duration), typeof(string), typeof(AnimationBase), "1000");

        /// <summary>
        /// Length in milliseconds.
        /// </summary>
        public string Duration
        {
            get => (string)GetValue(DurationProperty);
            set => SetValue(DurationProperty, value);
        }

        public static readonly BindableProperty EasingProperty = BindableProperty.Create(nameof(Easing), typeof(EasingType), typeof(AnimationBase), EasingType.Linear);

        public EasingType Easing
        {
            get => (EasingType)GetValue(EasingProperty);
            set => SetValue(EasingProperty, value);
        }

        #endregion

        #region Methods

        protected abstract Task BeginAnimation();

        protected abstract Task ResetAnimation();

        /// <summary>
        /// Runs the animation; completes when it ends.
        /// </summary>
        public async Task Begin()
        {
            try
            {
                await BeginAnimation();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw;
            }
        }

        /// <summary>
        /// Puts the target back to the animation's start.
        /// </summary>
        public async Task Reset()
        {
            try
            {
                await ResetAnimation();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw;
            }
        }

        #endregion
    }
}
