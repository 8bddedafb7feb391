/*
 * Community record whose constructor passes the current consumer ID from the settings service to
 * its base.
 */
using Gartevik.Core.Models.Base;
using Gartevik.MobileConsumer;

namespace Gartevik.Models
{
    /// <summary>
    /// BookingItem's constructor also reads App.SettingsService.ConsumerID, so that service must be
    /// set before either is built.
    /// </summary>
    public class Community: BaseModelTable
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string CreatedBy_Name { get; set; }
        public Community() : base(App.SettingsService.ConsumerID)
        {
        }
    }
}
