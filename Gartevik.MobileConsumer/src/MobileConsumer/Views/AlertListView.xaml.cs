/*
 * Builds a XAML-compiled page with the Shell navigation and tab bars hidden, passing construction
 * errors to the shared handler instead of throwing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Base;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertListView : ContentPageBase
    {
        public AlertListView()
        {
            try
            {
                InitializeComponent();

                Shell.SetNavBarIsVisible(this, false);
                Shell.SetTabBarIsVisible(this, false);
            }
            catch (System.Exception e)
            {
                // If InitializeComponent throws, the bar settings are skipped and the page is
                // still created.
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
