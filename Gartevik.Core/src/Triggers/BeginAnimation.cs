/*
 * Trigger action that starts the assigned animation when the trigger fires and does nothing while
 * Animation is unset.
 */
using System;
using Gartevik.Core.Animations.Base;
using Xamarin.Forms;

namespace Gartevik.Core.Triggers
{
    public class BeginAnimation : TriggerAction<VisualElement>
    {
        public AnimationBase Animation { get; set; }
        /// <summary>
        /// Being async void, the trigger does not wait for the animation to end.
        /// </summary>
        protected override async void Invoke(VisualElement sender)
        {
            if(Animation != null)
            {
                await Animation.Begin();
            }
        }
    }
}
