/*
 * Holds one favourite link between a consumer and a tenant outlet, with an IsDeleted flag.
 * Construction assigns a fresh random GUID and copies the consumer ID from the app's settings
 * service into both ConsumerID and ActionBy.
 */
using System;
using Gartevik.Core.Exceptions;

namespace Gartevik.Models
{
    public class ConsumerFavoriteTenantOutlet
    {
        public Guid GUID { get; set; }
        public int ConsumerID { get; set; }
        public int TenantOutletID { get; set; }

        public int ActionBy { get; set; }
        public bool IsDeleted { get; set; }

        public ConsumerFavoriteTenantOutlet()
        {
            try
            {
                GUID = Guid.NewGuid();
                ActionBy = Gartevik.MobileConsumer.App.SettingsService.ConsumerID;
                ConsumerID = MobileConsumer.App.SettingsService.ConsumerID;
            }
            catch (Exception ex)
            {
                // Failures are logged and then rethrown, so a half-filled object is never
                // returned.
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
