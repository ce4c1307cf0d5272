/*
 * Gives the base values used to shift ACM and MSM notification codes into their
 * WlanNotificationEnum ranges.
 */
namespace Lleap.EventHub.Handler.FromUpdateService.Wlan
{
    internal enum WlanNotificationStartRangeEnum
    {
        AcmStart = 100,
        MsmStart = 200
    }
}
