// Stand-in for the maker's event models (not served by any registry): the event envelope and
// the base of module lifetime events, with only the members the library uses.
namespace Zalrevel.Events.Models.Base
{
    public class Event<T> where T : class
    {
        public string EventUid { get; set; }
        public long EventTimestampMs { get; set; }
        public string DeviceUid { get; set; }
        public string DeviceSerialNumber { get; set; }
        public string ApplicationUid { get; set; }
        public string ApplicationName { get; set; }
        public string ApplicationNamespace { get; set; }
        public string ApplicationSessionId { get; set; }
        public string ApplicationVersion { get; set; }
        public bool ApplicationOnline { get; set; }
        public T Data { get; set; }
    }

    public class ModuleLifetime
    {
    }
}
