using Gartevik.Core.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// Acts on a notification the user tapped.
    /// </summary>
    public interface INotificationActionService
    {
        void TriggerAction(MobileNotification notification);
    }
}
