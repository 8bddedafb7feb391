using System;
using Gartevik.Core.Exceptions;
using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    /// <summary>
    /// The signed-in consumer's profile, read from and saved to api/Consumer.
    /// </summary>
    public class Consumer : BaseModel
    {
        public string Identifier { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string Address { get; set; }

        /// <summary>
        /// Shallow copy, kept as the profile's original values while the screen edits this one.
        /// </summary>
        public Consumer Clone()
        {
            try
            {
                return (Consumer)MemberwiseClone();
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw ex;
            }
        }
    }
}
