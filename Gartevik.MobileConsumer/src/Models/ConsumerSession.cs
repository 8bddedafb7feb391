using System;

namespace Gartevik.Models
{
    /// <summary>
    /// A sign-in session of the consumer: posted to api/ConsumerSession to sign in (with the
    /// identifier and encrypted PIN) and put back with the completed status to sign out. The
    /// server answers with the session and its consumer.
    /// </summary>
    public class ConsumerSession
    {
        public Guid? ConsumerSessionGUID { get; set; }
        public string Client { get; set; }
        public int SystemApplicationID { get; set; }
        public string Identifier { get; set; }
        public string Password { get; set; }
        public int StatusID { get; set; }
        public int SystemLoginTypeID { get; set; }
        public Consumer Consumer { get; set; }

        public ConsumerSession()
        {
        }

        /// <summary>
        /// client is the app flavour ("consumer" or "member"); systemApplicationID is the sending
        /// application.
        /// </summary>
        public ConsumerSession(string client, int systemApplicationID)
        {
            Client = client;
            SystemApplicationID = systemApplicationID;
        }
    }
}
