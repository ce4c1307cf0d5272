// Stand-in for the maker's event models (not served by any registry): the enums the library
// and its callers name.
namespace Zalrevel.Events.Models.Enums
{
    public enum AppEndCause
    {
        Normal,
        Crash
    }

    public enum LogLevel
    {
        Information,
        Warning,
        Error
    }

    public enum InteractionType
    {
        Click
    }

    public enum DeviceType
    {
        PC
    }
}
