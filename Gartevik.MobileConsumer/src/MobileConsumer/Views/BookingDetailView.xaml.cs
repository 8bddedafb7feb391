/*
 * Sets up the booking detail page: it builds the XAML, hides the Shell navigation and tab bars,
 * gives three bindable layouts their row templates and attaches change handlers to three
 * expanders. Any setup exception goes to the shared exception handler.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Rg.Plugins.Popup.Services;
using Gartevik.Core.Base;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Core.Exceptions;

namespace Gartevik.MobileConsumer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingDetailView : ContentPageBase
    {
        public BookingDetailView()
        {
            try
            {
                // This must run first, because it assigns the named layout and expander fields
                // used below.
                InitializeComponent();
                Shell.SetNavBarIsVisible(this, false);
                Shell.SetTabBarIsVisible(this, false);

                // The rows of the three sections are built in code (BookingDetailView.ParticipantTemplate,
                // .ProductTemplate, .PaymentTemplate).
                BindableLayout.SetItemTemplate(layoutParticipants, CreateParticipantItemTemplate());
                BindableLayout.SetItemTemplate(layoutProducts, new DataTemplate(LoadDataTemplate));
                BindableLayout.SetItemTemplate(layoutPayments, CreatePaymentTemplate());

                // All three handlers are attached only when expanderAccessories exists; the other
                // two expanders are not checked on their own.
                if (expanderAccessories != null)
                {
                    expanderAccessories.PropertyChanged += OnAccessoriesPropertyChanged;

                    expanderPayments.PropertyChanged += OnPaymentsPropertyChanged;

                    expanderParticipants.PropertyChanged += OnParticipantsPropertyChanged;
                }
            }
            catch (System.Exception e)
            {
                // The constructor still returns, so the page may have only part of this setup
                // done.
                ExceptionHandler.HandleException(e);
            }
        }

    }
}
