/*
 * Enumerates wireless networks across all interfaces of one WlanClient created at construction,
 * and forwards interface notifications through its own Notification event. Its methods catch Win32
 * errors and record them in Availability instead of throwing, so callers should check Availability
 * after a call. GetAvailableNetworks builds WlanNetwork objects from each interface's
 * available-network list and BSS list. It drops unconnectable and hidden entries, keeps one entry
 * per name and sorts the result. Notification codes are mapped into WlanNotificationEnum by adding
 * a per-source offset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Lleap.EventHub.Handler.FromUpdateService.Wlan
{
    internal class WlanNetworkList : IWlanNetworkList
    {
        public WlanAvailability Availability { get { return availability; } }

        /// <summary>
        /// Starts as Available and is overwritten by the constructor and by each caught
        /// Win32Exception; no later success resets it to Available.
        /// </summary>
        private WlanAvailability availability = WlanAvailability.Available;


        internal WlanNetworkList()
        {
            // The client stays null if creation fails; availability then holds the cause, and later
            // calls find no interfaces.
            client = WlanTools.CreateWlanClient(out availability);

        }

        private WlanClient client;
        public void EnableNotification(bool enable)
        {
            if (client == null)
                return;
            try
            {
                if (enable)
                {
                    foreach (var iface in client.Interfaces)
                    {
                        // Unsubscribing first stops repeated enable calls from attaching the
                        // handler twice to the same interface.
                        iface.WlanNotification -= WlanNotification;
                        iface.WlanNotification += WlanNotification;
                    }
                }
                else
                {
                    foreach (var iface in client.Interfaces)
                        iface.WlanNotification -= WlanNotification;
                }
            }
            catch (Win32Exception ex)
            {
                availability = WlanTools.AnalyseException(ex);
            }
        }
        public event Action<WlanNotificationObject> Notification;

        /// <summary>
        /// Turns a source-relative code into a global value. ACM codes are shifted by AcmStart - 1
        /// and MSM codes by MsmStart - 1, so ACM code 1 becomes 100 (Acm_AutoconfEnabled) and MSM
        /// code 1 becomes 200 (Msm_Associating). Codes from other sources are cast unchanged and
        /// may match no named member.
        /// </summary>
        internal static WlanNotificationEnum GetNotification(Wlan.WlanNotificationData notifyData)
        {
            switch (notifyData.notificationSource)
            {
                case Wlan.WlanNotificationSource.ACM:
                    return (WlanNotificationEnum)notifyData.notificationCode + ((int)WlanNotificationStartRangeEnum.AcmStart - 1);
                case Wlan.WlanNotificationSource.MSM:
                    return (WlanNotificationEnum)notifyData.notificationCode + ((int)WlanNotificationStartRangeEnum.MsmStart - 1);
                default:
                    return (WlanNotificationEnum)notifyData.notificationCode;
            }
        }

        /// <summary>
        /// The wrapper is only built when the event has a subscriber; the raw notification data
        /// becomes its Object.
        /// </summary>
        private void WlanNotification(Wlan.WlanNotificationData notifyData)
        {
            if (Notification != null)
                Notification(new WlanNotificationObject(GetNotification(notifyData), notifyData));
        }

        /// <summary>
        /// Pairs the mapped code with an untyped payload; WlanNetworkList puts the raw
        /// Wlan.WlanNotificationData in Object.
        /// </summary>
        public class WlanNotificationObject
        {
            public WlanNotificationEnum Notification { get; set; }
            public Object Object { get; set; }
            public WlanNotificationObject(WlanNotificationEnum e, Object o)
            {
                Object = o;
                Notification = e;
            }
        }

        /// <summary>
        /// Compares the length and then the first SSIDLength bytes, so any bytes past the length
        /// are ignored.
        /// </summary>
        private static bool Equals(Wlan.Dot11Ssid a, Wlan.Dot11Ssid b)
        {
            if (a.SSIDLength != b.SSIDLength)
                return false;
            for (int i = 0; i < a.SSIDLength; i++)
                if (a.SSID[i] != b.SSID[i])
                    return false;
            return true;
        }

        /// <summary>
        /// Selects every BSS entry whose SSID equals the network's, so several access points
        /// sharing one SSID all match; with no match the list is empty.
        /// </summary>
        private static List<Wlan.WlanBssEntry> GetBssList(Wlan.WlanBssEntry[] list, Wlan.WlanAvailableNetwork network)
        {
            var matchingEntries = new List<Wlan.WlanBssEntry>();
            foreach (Wlan.WlanBssEntry bss in list)
            {
                if (Equals(network.dot11Ssid, bss.dot11Ssid))
                    matchingEntries.Add(bss);
            }
            return matchingEntries;
        }

        /// <summary>
        /// The first Win32 error stops the loop, so later interfaces are not scanned, and the error
        /// is recorded in Availability.
        /// </summary>
        public void Scan()
        {
            if (client == null)
                return;
            try
            {
                foreach (var iface in client.Interfaces)
                {
                    iface.Scan();
                }
            }
            catch (Win32Exception ex)
            {
                availability = WlanTools.AnalyseException(ex);
            }
        }

        /// <summary>
        /// With a null client, the access to Interfaces throws, and the general catch below then
        /// returns an empty list with flags 0.
        /// </summary>
        public ICollection<IWlanNetwork> GetAvailableNetworks(out WlanNetworkStatusFlags flags)
        {
            flags = 0;
            List<IWlanNetwork> networks = new List<IWlanNetwork>();
            try
            {
                foreach (var iface in client.Interfaces)
                {
                    // HasAdapter is set once per interface visited, so zero interfaces leave flags
                    // at 0.
                    flags |= WlanNetworkStatusFlags.HasAdapter;
                    Wlan.WlanAvailableNetwork[] list = iface.GetAvailableNetworkList(0);
                    var bssList = iface.GetNetworkBssList();
                    foreach (Wlan.WlanAvailableNetwork network in list)
                    {
                        if (!network.networkConnectable)
                        {
                            continue;
                        }
                        var item = new WlanNetwork(network, iface, GetBssList(bssList, network));
                        // Hidden networks are dropped only after construction, and like
                        // unconnectable ones they set no flags.
                        if (item.IsHidden)
                        {
                            continue;
                        }
                        flags |= WlanNetworkStatusFlags.HasAnyNetwork;
                        // Any type other than Other, AdHoc included, sets the flag with value 4.
                        if (item.NetworkType != WlanNetworkType.Other) flags |= WlanNetworkStatusFlags.HasZalrevelNetwork;
                        bool add = true;
                        IWlanNetwork remove = null;
                        // Keeps one entry per display name. An existing entry with a profile wins;
                        // otherwise the new item replaces it, even when the new item also has no
                        // profile.
                        foreach (var existing in networks)
                        {
                            if (item.Name == existing.Name)
                            {
                                if (existing.HasProfile)
                                {
                                    add = false;
                                }
                                else
                                {
                                    remove = existing;
                                }
                                break;
                            }
                        }
                        if (add)
                        {
                            if (remove != null) networks.Remove(remove);
                            networks.Add(item);
                        }
                    }

                }
                // Orders by NetworkType value (WRN500, then Other, then AdHoc) and, within a type,
                // by culture-sensitive Name comparison. The sort runs inside the try, so an error
                // during enumeration leaves the gathered networks unsorted.
                networks.Sort(delegate(IWlanNetwork a, IWlanNetwork b)
                {
                    if (a == null && b == null)
                        return 0;
                    if (object.ReferenceEquals(a, b))
                        return 0;
                    if (a != null && b == null)
                        return -1;
                    if (a == null && b != null)
                        return 1;
                    if (a.NetworkType == b.NetworkType)
                        return a.Name.CompareTo(b.Name);
                    return (int)a.NetworkType - (int)b.NetworkType;
                });
            }
            catch (Win32Exception ex)
            {
                availability = WlanTools.AnalyseException(ex);
            }
            catch (Exception)
            {
            }
            // Every path reaches this return; after an error the list and flags hold only what was
            // gathered before it.
            return networks;
        }

        /// <summary>
        /// Keeps each profile whose XML contains the auto connection-mode element in exactly the
        /// form CreateProfile writes it when autoConnect is true. The result is empty without a
        /// client and partial if a Win32 error interrupts.
        /// </summary>
        public ICollection<string> GetAutoConnectProfiles()
        {
            var autoConnectProfiles = new List<string>();
            if (client != null)
            {
                try
                {
                    foreach (var iface in client.Interfaces)
                    {
                        foreach (var profile in iface.GetProfiles())
                        {
                            var profileXml = iface.GetProfileXml(profile.profileName);
                            if (profileXml.Contains("<connectionMode>auto</connectionMode>"))
                                autoConnectProfiles.Add(profile.profileName);
                        }
                    }
                }
                catch (Win32Exception ex)
                {
                    availability = WlanTools.AnalyseException(ex);
                }
            }
            return autoConnectProfiles;
        }
    }
}
