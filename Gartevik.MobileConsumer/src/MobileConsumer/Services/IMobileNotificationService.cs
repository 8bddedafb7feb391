/*
 * Declares the alerts inbox calls; MobileNotificationService builds them on the signed-in
 * consumer's ID from the settings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gartevik.Core.Models;

namespace Gartevik.MobileConsumer.Services
{
    /// <summary>
    /// The consumer's alerts inbox.
    /// </summary>
    public interface IMobileNotificationService
    {
        Task<MobileNotification> GetRecord(Guid guid);
        Task<List<MobileNotification>> GetInboxLiveAsync(int perPage, int page);
        Task MarkAllAsRead();
    }
}
