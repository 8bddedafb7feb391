/*
 * A reaction of a given type to a transaction of a given type, with the settings service's
 * consumer ID passed to the base table model.
 */
using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    public class UserReaction : BaseModelTable
    {
        public int SystemTransactionTypeID { get; set; }
        public int TransactionID { get; set; }
        public int SystemUserReactionTypeID { get; set; }

        public UserReaction() : base(MobileConsumer.App.SettingsService.ConsumerID)
        {

        }
    }
}
