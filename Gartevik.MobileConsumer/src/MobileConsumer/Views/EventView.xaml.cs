/*
 * Builds an event page from its compiled XAML, gives the going and not-going layouts row templates
 * made in code, and hides the Shell navigation and tab bars. Any setup failure goes to the shared
 * exception handler instead of leaving the constructor.
 */
using System;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using XamForms.Controls;
using Gartevik.MobileConsumer.ViewModels;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventView : ContentPageBase
    {
        public EventView()
        {
            try
            {
                // This must run first, because it creates layoutGoing and layoutNotGoing, which
                // the template calls below use.
                InitializeComponent();

                // The attendee rows are built in code (EventView.AttendeeTemplate).
                BindableLayout.SetItemTemplate(layoutGoing, CreateContactTemplate());
                BindableLayout.SetItemTemplate(layoutNotGoing, CreateContactTemplate());

                Shell.SetNavBarIsVisible(this, false);
                Shell.SetTabBarIsVisible(this, false);

            }
            catch (Exception e)
            {
                // The page is still constructed after a failure, so it may lack row templates or
                // still show the bars.
                ExceptionHandler.HandleException(e);
            }
        }
    }
}
