/*
 * Routes a push notification to its handlers: TriggerAction runs every subscriber of
 * ActionTriggered in turn, and the built-in subscriber opens the alert detail page for the
 * notification's GUID when the user is logged in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Models;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Forms;

namespace Gartevik.MobileConsumer.Services
{
    public class PushNotificationActionService : IPushNotificationActionService, INotificationActionService
    {
        #region  Public Events
        /// <summary>
        /// Default subscriber, attached when the service is created. It resolves its services
        /// through ViewModelLocator at call time and passes any exception to ExceptionHandler, so
        /// its own failures do not reach the list that TriggerAction collects.
        /// </summary>
        public event EventHandler<MobileNotification> ActionTriggered = (sender, not) =>
        {
            try
            {
                if (ViewModelLocator.Resolve<ISettingsService>().IsLoggedIn)
                {                    
                    ViewModelLocator.Resolve<AppShellViewModel>().NavigateToAsync<AlertDetailViewModel>(not.GUID);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        };
        #endregion

        #region  Public Methods

        public void TriggerAction(MobileNotification notification)
        {
            var exceptions = new List<Exception>();
            // Each handler is invoked separately, so one that throws does not stop the rest.
            // DynamicInvoke wraps a handler's exception in TargetInvocationException.
            foreach (Delegate handler in ActionTriggered?.GetInvocationList())
            {
                try
                {
                    handler.DynamicInvoke(this, notification);
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }
            // This is thrown only after every handler has run, and it holds one entry for each
            // handler that failed.
            if (exceptions.Any())
            {
                throw new AggregateException(exceptions);
            }
        }
        #endregion
    }
}
