/*
 * Builds a compiled XAML page with the Shell navigation and tab bars hidden, passing any setup
 * exception to the shared handler.
 */
using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;                // BindableObject
using Xamarin.Forms.Xaml;           // XamlCompilation

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TenantOutletView : ContentPageBase
    {
        public TenantOutletView() : base()
        {
            try
            {
                InitializeComponent();

                Shell.SetNavBarIsVisible(this, false);
                Shell.SetTabBarIsVisible(this, false);
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the constructor still returns even if layout
                // loading or the Shell calls fail partway.
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
