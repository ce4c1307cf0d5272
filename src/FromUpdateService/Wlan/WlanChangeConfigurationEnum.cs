/*
 * Enumerates three choices for a wireless configuration change: no change, or a switch to one of
 * two targets.
 */
namespace Lleap.EventHub.Handler.FromUpdateService.Wlan
{
    internal enum WlanChangeConfigurationEnum
    {
        NoChange,
        ToSimLink,
        ToExternal
    }
}
