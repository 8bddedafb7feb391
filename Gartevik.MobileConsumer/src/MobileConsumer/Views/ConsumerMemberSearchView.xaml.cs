using System;
using Gartevik.Core.Base;
using Gartevik.Core.Exceptions;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gartevik.MobileConsumer.Views
{
    /// <summary>
    /// Member Search Page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsumerMemberSearchView : ContentPageBase
    {
        /// <summary>
        /// Construct ConsumerMemberSearchView
        /// </summary>
        public ConsumerMemberSearchView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }

        /// <summary>
        /// Invoked when when this view appears
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                //On Base Controller Call
                base.OnAppearing();

                //Wait until focus then focus
                FocusOnSearchEntry();
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }

        /// <summary>
        /// Focus on search entry
        /// </summary>
        private async void FocusOnSearchEntry()
        {
            // This method is async void, so OnAppearing does not wait for it and its catch never
            // sees errors raised after the first await; they must be handled here.
            try
            {
                // Focus returns false while the entry cannot take focus yet, so retry every 100 ms
                // until it succeeds; there is no retry limit.
                if (!txtSearch.Focus())
                {
                    await System.Threading.Tasks.Task.Delay(100);
                    // Each retry is a new async void call that is not awaited.
                    FocusOnSearchEntry();
                }
            }
            catch (Exception ex)
            {
                ex.HandleException();
            }
        }
    }
}
