/*
 * Builds a page from compiled XAML with Shell's navigation and tab bars hidden, passing any
 * construction failure to the shared exception handler.
 */
using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventDetailView : ContentPageBase
    {
        public EventDetailView()
        {
            try
            {
                InitializeComponent();
                Shell.SetNavBarIsVisible(this, false);
                Shell.SetTabBarIsVisible(this, false);
            }
            catch (Exception e)
            {
                // Not rethrown, so construction still completes after a failure.
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
