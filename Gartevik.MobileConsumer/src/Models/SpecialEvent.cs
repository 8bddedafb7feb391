/*
 * Plain record for a special event, identified by both an integer ID and a GUID; it has no base
 * class and no change notification.
 */
using System;
using Gartevik.Core.Models.Base;

namespace Gartevik.Models
{
    public class SpecialEvent
    {
        public int ID { get; set; }
        public Guid GUID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string IconUrl { get; set; }
    }
}
