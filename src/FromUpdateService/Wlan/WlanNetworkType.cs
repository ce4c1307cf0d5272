/*
 * Classifies networks, with Description text for display, and defines the bit flags
 * GetAvailableNetworks ORs together to report an adapter, any network or a non-Other network. The
 * member order of WlanNetworkType also sets the sort order of the network list.
 */
using System;
using System.ComponentModel;

namespace Lleap.EventHub.Handler.FromUpdateService.Wlan
{
    internal enum WlanNetworkType
    {
        [Description("SimMan 3G/Essential")]
        WRN500,
        [Description("Other network")]
        Other,
        [Description("Ad Hoc")]
        AdHoc
    }

    [Flags]
    internal enum WlanNetworkStatusFlags
    {
        HasAdapter = 1,
        HasAnyNetwork = 2,
        HasZalrevelNetwork = 4
    }
}
