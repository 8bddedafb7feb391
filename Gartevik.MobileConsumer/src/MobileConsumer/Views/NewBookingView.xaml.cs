/*
 * A booking page that reacts to its NewBookingViewModel by sliding a booking summary panel and
 * scrolling chosen items into view. The constructor builds the XAML tree, assigns two item
 * templates in code and hides Shell's bars. OnAppearing subscribes to two MessagingCenter messages
 * and attaches the view model's RequestScrollToBookingSlot event, and OnDisappearing undoes part
 * of that. Each lookup finds a child whose BindingContext is the very object the view model sent.
 * Every method and callback passes its exceptions to ExceptionHandler.HandleException.
 */
namespace Gartevik.MobileConsumer.Views
{
    using System;
    using System.Linq;
    using Gartevik.Core.Base;

    using Gartevik.Core.Exceptions;
    using Gartevik.MobileConsumer.ViewModels;
    using Gartevik.Models;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamanimation;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewBookingView : ContentPageBase
    {
        bool IsBookingSummarySized = false;

        public NewBookingView()
        {
            try
            {
                // Must run first, because it creates the named elements such as
                // layoutSimilarBookingItems and layoutEvents that the next lines use.
                this.InitializeComponent();

                // The booking item chips and the event cards are built in code
                // (NewBookingView.SimilarBookingItemTemplate, .EventTemplate).
                BindableLayout.SetItemTemplate(layoutSimilarBookingItems, CreateBookingItemTemplate());
                BindableLayout.SetItemTemplate(layoutEvents, CreateEventTemplate());

                // The page is shown without Shell's navigation bar and tab bar.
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

                MessagingCenter.Subscribe<NewBookingViewModel>(this, "ShowHideBookingSummary", (sender) =>
                {
                    try
                    {

                        // CanBook picks the target offset: true slides the panel back to its
                        // layout position (TranslateY 0), false pushes it 500 units down.
                        bool canBook = sender.CanBook;
                        TranslateToAnimation anim = new TranslateToAnimation();
                        anim.Target = this.pckBookingSummary;
                        // Xamanimation takes the duration as a string of milliseconds, here a
                        // quarter of a second.
                        anim.Duration = "250";
                        if (canBook)
                        {
                            anim.TranslateY = 0;

                        }
                        else
                        {
                            anim.TranslateY = 500;
                        }
                        // Starts the animation without waiting for it to finish.
                        anim.Begin();

                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(ex);
                    }
                });

                // Brings the chip of the booking item just chosen into view.
                MessagingCenter.Subscribe<NewBookingViewModel>(this, "ScrollToSelectedBookingItem", (sender) =>
                {
                    try
                    {
                        // BindingContext is typed object, so == compares references. The chip is
                        // found only if BookingItem is the same instance bound to the layout, and
                        // a copy finds nothing.
                        var chip = layoutSimilarBookingItems.Children.FirstOrDefault(x => x.BindingContext == sender.BookingItem);
                        if (chip != null)
                            scrollSimilarBookingItems.ScrollToAsync(chip, ScrollToPosition.Center, true);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.HandleException(ex);
                    }
                });

                // If the binding context is missing or of another type, the slot event is not
                // hooked up.
                if (BindingContext is NewBookingViewModel viewModel)
                {
                    // Removing before adding keeps repeated OnAppearing calls from attaching the
                    // handler twice. Removing a handler that was never attached does nothing.
                    viewModel.RequestScrollToBookingSlot -= ViewModel_RequestScrollToBookingSlot;
                    viewModel.RequestScrollToBookingSlot += ViewModel_RequestScrollToBookingSlot;
                }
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

                // Detaches the chip-scroll message and the slot event while the page is hidden.
                MessagingCenter.Unsubscribe<NewBookingViewModel>(this, "ScrollToSelectedBookingItem");
                if (BindingContext is NewBookingViewModel viewModel)
                    viewModel.RequestScrollToBookingSlot -= ViewModel_RequestScrollToBookingSlot;
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }

        /// <summary>
        /// Scrolls the first slot of a new selection into view, above the booking summary.
        /// </summary>
        private void ViewModel_RequestScrollToBookingSlot(object sender, BookingSlot bookingSlot)
        {
            try
            {
                // Matches by reference as with the chips; if no slot is bound to this instance,
                // nothing scrolls.
                var slot = layoutBookingSlots.Children.FirstOrDefault(x => x.BindingContext == bookingSlot);
                if (slot != null)
                    scrollBooking.ScrollToAsync(slot, ScrollToPosition.Center, true);
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex);
            }
        }
    }
}
