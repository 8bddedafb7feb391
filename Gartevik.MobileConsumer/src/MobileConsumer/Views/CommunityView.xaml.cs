/*
 * Builds a page from compiled XAML with Shell's navigation and tab bars hidden, and hands any
 * setup exception to the shared handler rather than letting the constructor throw.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Gartevik.Core.Exceptions;
using Xamarin.CommunityToolkit.UI.Views;
using Gartevik.Core.Base;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommunityView : ContentPageBase
    {
        public CommunityView()
        {
            try
            {
                InitializeComponent();
                Shell.SetNavBarIsVisible(this, false);
                Shell.SetTabBarIsVisible(this, false);
            }
            catch (Exception e)
            {
                // If InitializeComponent throws, the bar-hiding calls are skipped, but the page is
                // still created.
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
