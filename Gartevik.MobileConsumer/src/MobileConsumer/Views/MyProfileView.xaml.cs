/*
 * Builds a profile page from its XAML and hides the Shell navigation and tab bars; construction
 * exceptions go to a shared handler instead of propagating.
 */
using System;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyProfileView : Core.Base.ContentPageBase
    {
        public MyProfileView()
        {
            try
            {
                InitializeComponent();
                Shell.SetNavBarIsVisible(this, false);
                Shell.SetTabBarIsVisible(this, false);
            }
            catch (Exception ex)
            {
                // If InitializeComponent throws, both bar-hiding calls are skipped, so the bars
                // stay visible.
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
