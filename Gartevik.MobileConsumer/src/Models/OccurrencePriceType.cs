/*
 * A named price type with a colour string, exposed as a nullable Xamarin.Forms Color for binding.
 */
using System;
using Gartevik.Core.Extensions;
using Xamarin.Forms;

namespace Gartevik.Models
{
    public class OccurrencePriceType
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public Color? OccurrencePriceTypeColor
        {
            get
            {
                // A null or empty string yields null. Otherwise the hex string is parsed as given.
                // If that throws, parsing is retried with every '#' removed, and a second failure
                // propagates to the caller.
                if (Color.EmptyIfNull().Length > 0)
                {
                    try
                    {
                        return Xamarin.Forms.Color.FromHex(Color);
                    }
                    catch (Exception)
                    {
                        return Xamarin.Forms.Color.FromHex(Color.Replace("#", ""));
                    }
                }
                return null;
            }
        }

    }
}
