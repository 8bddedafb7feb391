namespace Gartevik.MobileConsumer.Views
{
    using System;
    using Gartevik.Core.Base;

    using Gartevik.Core.Exceptions;
    using Gartevik.MobileConsumer.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamanimation;
    using Xamarin.CommunityToolkit.Behaviors;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewBookingView : ContentPageBase
    {
        /// <summary>
        /// Never read or changed in the code shown; the slide depends only on CanBook at each
        /// message.
        /// </summary>
        bool IsBookingSummarySized = false;

        public NewBookingView()
        {
            try
            {
                this.InitializeComponent();
                Shell.SetNavBarIsVisible(this, false);
                Shell.SetTabBarIsVisible(this, false);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Subscribed on each appearance and never unsubscribed in OnDisappearing, so every
                // re-show adds another handler for the same message.
                MessagingCenter.Subscribe<NewBookingViewModel>(this, "ShowHideBookingSummary", (sender) =>
                {
                    try
                    {

                        // Read at message time, so the panel follows the view model's latest
                        // CanBook value rather than the value when the page appeared.
                        bool s = sender.CanBook;
                        TranslateToAnimation anim = new TranslateToAnimation();
                        anim.Target = this.pckBookingSummary;
                        // Duration is a string in milliseconds, so each slide takes a quarter of a
                        // second.
                        anim.Duration = "250";
                        if (s)
                        {
                            anim.TranslateY = 0;

                        }
                        else
                        {
                            // Pushes the panel 500 units down from its laid-out spot to hide it; 0
                            // returns it to view.
                            anim.TranslateY = 500;
                        }
                        anim.Begin();

                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(ex);
                    }
                });
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }

        }

        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
