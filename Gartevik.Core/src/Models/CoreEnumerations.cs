namespace Gartevik.Core.Models
{
    public static class CoreEnumerations
    {
        /// <summary>
        /// Unit of Functions.Distance; any unit other than Kilometer and Meter gives nautical miles.
        /// </summary>
        public enum DistanceUnit
        {
            Kilometer,
            Meter,
            NauticalMile
        }

        /// <summary>
        /// What a notification is about, as its SystemTransactionTypeID gives it (the server's IDs,
        /// the same as Gartevik.Shared.Enumerations.SystemTransactionType Booking and Article).
        /// </summary>
        public enum SystemTransactionType
        {
            BookingAccepted = 1,
            ArticleNewPost = 2
        }
    }
}
