/*
 * Loads this resource dictionary's entries from its companion XAML markup, compiled at build.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Gartevik.MobileConsumer.Themes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LordafenTheme : ResourceDictionary
	{
		public LordafenTheme()
		{
			InitializeComponent();
		}
	}
}
