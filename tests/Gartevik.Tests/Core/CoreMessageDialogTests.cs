/*
 * Checks that CoreMessageDialog reaches the user through Xamarin.Forms messaging. Alerts and
 * confirms go out as page alert signals, and toasts and the loading indicator as the UserDialogs
 * signals. Each test subscribes, calls the dialog methods and reads what was sent. It unsubscribes
 * in a finally block so that later tests do not receive these messages.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Gartevik.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace Gartevik.Tests.Core
{
    [Collection(HeadlessPlatformCollection.Name)]
    public class CoreMessageDialogTests
    {
        [Fact]
        public async Task Alert_and_confirm_are_shown_as_page_alerts_and_return_the_answer()
        {
            AlertArguments shown = null;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                shown = alert;
                // Only the confirm has an Accept button, so the reply is true for the confirm and
                // false for the plain alert, and both awaits can finish.
                alert.SetResult(alert.Accept != null);
            });
            try
            {
                await CoreMessageDialog.ShowAsync("Saved", "Profile", "OK");
                // ShowAsync takes the message, the title and the button, in that order, and they
                // come out on the alert as Message, Title and Cancel.
                Assert.Equal(("Profile", "Saved", "OK"), (shown.Title, shown.Message, shown.Cancel));

                Assert.True(await CoreMessageDialog.ConfirmAsync("Delete the comment?"));
                // ConfirmAsync supplies its own button texts.
                Assert.Equal(("Ok", "Cancel"), (shown.Accept, shown.Cancel));
            }
            finally
            {
                MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            }
        }

        [Fact]
        public void Toast_shows_at_the_top_for_two_seconds_and_loading_shows_then_hides()
        {
            ToastConfig toast = null;
            var loading = new List<string>();
            MessagingCenter.Subscribe<Page, ToastConfig>(this, UserDialogs.ToastSignalName, (page, config) => toast = config);
            MessagingCenter.Subscribe<Page, string>(this, UserDialogs.LoadingSignalName, (page, title) => loading.Add(title));
            try
            {
                CoreMessageDialog.Toast("Booking saved");
                CoreMessageDialog.ShowLoading("Loading");
                CoreMessageDialog.HideLoading();

                Assert.Equal(("Booking saved", ToastPosition.Top, TimeSpan.FromSeconds(2)), (toast.Message, toast.Position, toast.Duration));
                // HideLoading sends the loading signal with a null title, so the list holds the
                // title followed by null.
                Assert.Equal(new[] { "Loading", null }, loading);
            }
            finally
            {
                MessagingCenter.Unsubscribe<Page, ToastConfig>(this, UserDialogs.ToastSignalName);
                MessagingCenter.Unsubscribe<Page, string>(this, UserDialogs.LoadingSignalName);
            }
        }
    }
}
