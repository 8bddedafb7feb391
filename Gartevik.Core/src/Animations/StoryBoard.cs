/*
 * Runs its child animations in list order, awaiting each Begin before starting the next, and
 * resets them in the same order; ContentProperty lets XAML children go straight into Animations.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Core.Animations.Base;
using Xamarin.Forms;

namespace Gartevik.Core.Animations
{
    /// <summary>
    /// The Storyboard-layout
    /// </summary>
    [ContentProperty("Animations")]
    public class StoryBoard : AnimationBase
    {
        public  StoryBoard()
        {
            this.Animations = new List<AnimationBase>();
        }

        public StoryBoard(List<AnimationBase> animations)
        {
            this.Animations = animations;
        }

        public List<AnimationBase> Animations { get; }

        protected override async Task BeginAnimation()
        {
            foreach (var animation in Animations)
            {
                if (animation.Target==null)
                {
                    // A child with no Target of its own takes the storyboard's and keeps it
                    // afterwards, since the assignment is never undone.
                    animation.Target = Target;
                }
                await animation.Begin();
            }
        }

        protected override async Task ResetAnimation()
        {
            foreach (var animation in Animations)
            {
                if (animation.Target == null)
                {
                    animation.Target = Target;
                }
                await animation.Reset();
            }
        }        
    }
}
