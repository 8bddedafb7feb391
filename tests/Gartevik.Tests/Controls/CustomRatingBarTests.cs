/*
 * Checks the rating bar in both directions. A tap on a star image writes the rating through the
 * binding into the bound model. The star images then change source, so stars up to the rating
 * share one image and the rest show another.
 */
using Gartevik.Controls;
using Xamarin.Forms;
using Xunit;

namespace Gartevik.Tests.Controls
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class CustomRatingBarTests
    {
        private class Feedback
        {
            public int? Rating { get; set; }
        }

        /// <summary>
        /// Finds the star image by its name and fires its first tap recognizer, as a touch would.
        /// </summary>
        private static void Tap(CustomRatingBar bar, string star)
        {
            var image = bar.FindByName<Image>(star);
            ((TapGestureRecognizer)image.GestureRecognizers[0]).SendTapped(image);
        }

        [Fact]
        public void Tapping_a_star_sets_the_rating_and_fills_the_stars_up_to_it()
        {
            var feedback = new Feedback();
            var bar = new CustomRatingBar { BindingContext = feedback };
            bar.SetBinding(CustomRatingBar.RatingProperty, nameof(Feedback.Rating));

            Tap(bar, "star3");

            Assert.Equal(3, feedback.Rating);
            var star1 = bar.FindByName<Image>("star1").Source;
            // Filled stars share one ImageSource instance, so reference identity with star1 tells
            // a filled star from an empty one.
            Assert.Same(star1, bar.FindByName<Image>("star3").Source);
            Assert.NotSame(star1, bar.FindByName<Image>("star4").Source);

            Tap(bar, "star1");

            Assert.Equal(1, feedback.Rating);
            // Lowering the rating to 1 makes star2 empty again.
            Assert.NotSame(star1, bar.FindByName<Image>("star2").Source);
        }
    }
}
