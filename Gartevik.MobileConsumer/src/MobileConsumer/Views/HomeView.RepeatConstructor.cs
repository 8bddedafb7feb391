/*
 * Gives the home page a parameterless constructor that builds its XAML-defined content.
 */
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : Core.Base.ContentPageBase
    {
        public HomeView()
        {
            // Must run first; XAML-named elements are null until it has run.
            InitializeComponent();
        }
    }
}
