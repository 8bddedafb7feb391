/*
 * Loads this resource dictionary's entries from its companion XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Gartevik.MobileConsumer.Themes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LightTheme : ResourceDictionary
	{
		public LightTheme()
		{
			InitializeComponent();
		}
	}
}
