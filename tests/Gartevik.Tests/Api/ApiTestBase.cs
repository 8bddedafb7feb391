using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Gartevik.Core.Helpers;
using Gartevik.MobileConsumer.Services;
using Gartevik.MobileConsumer.ViewModels;
using Gartevik.Shared.Enumerations;
using GartevikApi;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Gartevik.Tests.App;
using MobileApp = Gartevik.MobileConsumer.App;

namespace Gartevik.Tests.Api
{
    /// <summary>
    /// The backend replacement on 127.0.0.1 with a free port, one per test class, so each class
    /// starts from the seed (alice@example.com PIN 1234; bruno@example.com PIN 4321, pro at
    /// outlet 1; carla@example.com PIN 1111, deactivated).
    /// </summary>
    public class ApiServerFixture : IDisposable
    {
        public ApiServer Server { get; } = ApiServer.Start("http://127.0.0.1:0");

        public void Dispose() => Server.Dispose();
    }

    /// <summary>
    /// Starts the app, points its settings at the class's server with no one signed in, and
    /// answers and records the alerts and toasts the app shows. The tests run their steps on the
    /// main thread (Ui.Run), as the app's own work runs there.
    /// </summary>
    public abstract class ApiTestBase : IDisposable
    {
        protected readonly ApiServer Server;
        protected readonly List<string> Alerts = new List<string>();
        protected readonly List<string> Toasts = new List<string>();

        protected ApiTestBase(ApiServerFixture fixture)
        {
            Server = fixture.Server;
            Ui.Run(() =>
            {
                TestApp.Start();
                // The sign-out deletes the device installation on this class's server.
                Settings.ApiConnectionString = Server.Url + "/";
                Settings.Logout();
                Settings.IsPro = false;
            });
            Ui.Settle();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                lock (Alerts) { Alerts.Add(alert.Message); }
                alert.SetResult(alert.Accept != null);
            });
            MessagingCenter.Subscribe<Page, ToastConfig>(this, UserDialogs.ToastSignalName, (page, toast) =>
            {
                lock (Toasts) { Toasts.Add(toast.Message); }
            });
        }

        protected static ISettingsService Settings => MobileApp.SettingsService;

        protected static T Resolve<T>() where T : class => ViewModelLocator.Resolve<T>();

        /// <summary>Signs in as LoginViewModel does: the typed identifier and encrypted PIN are stored, then the session is opened.</summary>
        protected static async Task SignInAsync(string email, string pin)
        {
            Settings.Identifier = email;
            Settings.Password = Encryption.Encrypt(pin, "ENCRYPTION_KEY_PLACEHOLDER");
            await Resolve<IConsumerSessionService>().LoginAsync(SystemLoginType.Email);
        }

        /// <summary>Changes the backend's data between two of its requests, as its endpoints do (under its gate).</summary>
        protected void OnServer(Action change)
        {
            Server.State.Gate.Wait();
            try
            {
                change();
            }
            finally
            {
                Server.State.Gate.Release();
            }
        }

        public void Dispose()
        {
            // The app ends what it has under way while its server still answers.
            Ui.Settle();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ToastConfig>(this, UserDialogs.ToastSignalName);
        }
    }
}
