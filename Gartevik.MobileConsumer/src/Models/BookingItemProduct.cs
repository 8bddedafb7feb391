using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    /// <summary>
    /// A product (accessory) offered with a booking item, with its price and quantity limits.
    /// </summary>
    public class BookingItemProduct : BaseModel
    {
        public int BookingItemID { get; set; }
        public int ProductID { get; set; }
        public string Product_Code { get; set; }
        public string Product_Name { get; set; }
        public decimal? Product_Price { get; set; }
        public int? Product_MaxQuantityPerParticipant { get; set; }
        public int? Product_MaxQuantityPerBooking { get; set; }
    }
}
