// Stand-in for the Xamarin.CommunityToolkit package (not served here): only the members Gartevik uses.
using Xamarin.Forms;

// The XAML names the toolkit's views through its schema URL (xmlns:xct).
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
