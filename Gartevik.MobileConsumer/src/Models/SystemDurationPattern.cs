namespace Gartevik.Models
{
    /// <summary>
    /// A booking duration pattern a service can be given, as SystemDurationPatternService lists
    /// them; its ID is the Shared.Enumerations.SystemDurationPattern value, and
    /// DefaultSystemCalendarTypeID the calendar a service of that pattern starts with.
    /// </summary>
    public class SystemDurationPattern
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public string ResourceFileName { get; set; }
        public int SortOrder { get; set; }
        public int? DefaultSystemCalendarTypeID { get; set; }
    }
}
