using System;
using Gartevik.Core.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Raises ActionTriggered for a push notification the user tapped while the app runs.
    /// </summary>
    public interface IPushNotificationActionService : INotificationActionService
    {
        event EventHandler<MobileNotification> ActionTriggered;
    }
}
