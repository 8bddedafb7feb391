using FFImageLoading;
using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Resources;
using Gartevik.MobileConsumer.Models;
using Gartevik.MobileConsumer.Resources;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : ContentPageBase
    {
        double PageWidth;
        double PageHeight;

        public HomeView()
        {
            try
            {
                InitializeComponent();

                // The shell navigation bar is hidden for this page.
                Shell.SetNavBarIsVisible(this, false);
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Subscribed on every appearance and removed on disappearance, so the page reacts
                // to the shell's reset only while it is shown and never holds two handlers at
                // once.
                MessagingCenter.Subscribe<AppShellView>(this, "ResetUpcomingScheduleLayout", (sender) =>
                {
                    Scroll.ScrollY = 0;
                });

            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                MessagingCenter.Unsubscribe<AppShellView>(this, "ResetUpcomingScheduleLayout");
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            try
            {
                var BindingContext = ViewModelLocator.Resolve<HomeViewModel>();
                // While a booking step is open, back steps the booking flow back one stage and
                // returns true so the page stays; only at step 0 does the default back behaviour
                // leave the page.
                if (BindingContext.PrivateApp_Step > 0)
                {
                    BindingContext.OnBookingModuleBack();
                    return true;
                }
                else
                {
                    return base.OnBackButtonPressed();
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
                // Returning false after a failure lets the platform carry out its default back
                // action.
                return false;
            }
        }
    }
}
