/*
 * Gives the compiled-XAML page a parameterless constructor that builds its declared markup.
 */
using Gartevik.Core.Base;
using Gartevik.Shared.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ProTenantOutletView : ContentPageBase
  {
    public ProTenantOutletView()
    {
      // Named XAML elements stay null until this call creates them.
      InitializeComponent();
    }
  }
}
