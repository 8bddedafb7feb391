using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProAccountSettingsView : ContentPageBase
    {
        /// <summary>
        /// Code-behind for the professional account settings page.
        /// </summary>
        public ProAccountSettingsView()
        {
            // Any exception from building the XAML goes to the shared handler, so the page can end
            // up constructed but not fully built.
            try
            {
                this.InitializeComponent();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
