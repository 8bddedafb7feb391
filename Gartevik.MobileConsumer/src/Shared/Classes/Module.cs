using Gartevik.Shared.Enumerations;

namespace Gartevik.Shared.Classes
{
    /// <summary>
    /// A module the licence includes, as listed by api/genericv2/Module.
    /// </summary>
    public class Module
    {
        public SystemModule ModuleEnum { get; set; }
    }
}
