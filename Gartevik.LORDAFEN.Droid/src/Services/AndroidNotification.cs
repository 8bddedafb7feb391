/*
 * Carries one push message's fields to the displayed notification and its tap intent. Title, Body
 * and Tag start as empty strings and Id starts at 0, while the nullable fields stay null until
 * they are parsed.
 */
using System;

namespace Gartevik.LORDAFEN.Droid.Services
{
    public class AndroidNotification
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public string Tag { get; set; }
        public int Id { get; set; }
        public Guid? GUID { get; set; }

        public int? ObjectID { get; set; }
        public int? ItemID { get; set; }
        public Guid? ItemGUID { get; set; }
        public int? SystemTransactionTypeID { get; set; }
        public string ChannelID { get; set; }

        public AndroidNotification()
        {
            Title = string.Empty;
            Body = string.Empty;
            Tag = string.Empty;
            Id = 0;
        }

    }
}
