namespace Gartevik.Core.Models
{
    /// <summary>
    /// A month for a picker: ID 1 to 12 and its name in the current culture.
    /// </summary>
    public class Month
    {
        public int ID { get; set; }
        public string Description { get; set; }
    }
}
