// Stand-in for the Xamanimation package (not served here): only the members Gartevik uses.
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamanimation
{
    /// <summary>
    /// Slides <see cref="Target"/> to the vertical offset <see cref="TranslateY"/> with Xamarin.Forms'
    /// TranslateTo; the horizontal offset is kept.
    /// </summary>
    public class TranslateToAnimation
    {
        /// <summary>The element that moves.</summary>
        public VisualElement Target { get; set; }

        /// <summary>Length of the slide in milliseconds, as text (e.g. "250").</summary>
        public string Duration { get; set; }

        /// <summary>The TranslationY the element ends at.</summary>
        public double TranslateY { get; set; }

        /// <summary>
        /// Starts the slide; the task ends when it does. Does nothing without a Target.
        /// </summary>
        public Task Begin()
        {
            if (Target == null)
                return Task.CompletedTask;

            uint length = string.IsNullOrEmpty(Duration) ? 0 : uint.Parse(Duration, CultureInfo.InvariantCulture);

            return Target.TranslateTo(Target.TranslationX, TranslateY, length);
        }
    }
}
