/*
 * Creates the concrete network list, so callers depend only on IWlanNetworkList.
 */
namespace Lleap.EventHub.Handler.FromUpdateService.Wlan
{
    internal static class WlanFactory
    {
        public static IWlanNetworkList CreateWlanNetworkList()
        {
            return new WlanNetworkList();
        }
    }
}
