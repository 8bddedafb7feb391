/*
 * Loads this resource dictionary's entries from its XAML, compiled ahead at build.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Gartevik.MobileConsumer.Themes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LightTheme2 : ResourceDictionary
	{
		public LightTheme2()
		{
			InitializeComponent();
		}
	}
}
