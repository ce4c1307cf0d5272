/*
 * Lists the states WlanTools derives when creating the client or when it analyses a Win32 error.
 */
namespace Lleap.EventHub.Handler.FromUpdateService.Wlan
{
    internal enum WlanAvailability
    {
        Available,
        ServiceNotStarted,
        PoweredDown,
        GeneralError
    }
}
