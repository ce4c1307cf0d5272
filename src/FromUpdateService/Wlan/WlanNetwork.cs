/*
 * Wraps one available network reported by a WLAN interface, together with the BSS entries that
 * share its SSID. The constructor derives the display name, hidden state, ad hoc state, network
 * type, password need and default password once. IsConnected and HasProfile read flags from the
 * network value passed to the constructor, while the list builds fresh objects on each
 * enumeration. BeginConnect reuses an existing profile or builds one through
 * WlanTools.CreateProfile and stores it on the interface, then connects by profile name.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Lleap.EventHub.Handler.FromUpdateService.Wlan
{
    internal class WlanNetwork : IWlanNetwork
    {
        /// <summary>
        /// Returns null instead of throwing when no WLAN interface was given.
        /// </summary>
        public NetworkInterface NetworkInterface { get { return WlanInterface == null ? null : WlanInterface.NetworkInterface; } }
        /// <summary>
        /// Any exception from the scan, including one caused by a null interface, is swallowed and
        /// reported as false.
        /// </summary>
        public bool Rescan()
        {
            try
            {
                WlanInterface.Scan();
                return true;
            }
            catch { }
            return false;
        }

        public WlanClient.WlanInterface WlanInterface { get; private set; }

        public WlanNetwork(Wlan.WlanAvailableNetwork network, WlanClient.WlanInterface wlanIface, List<Wlan.WlanBssEntry> bssList)
        {
            this.network = network;
            this.bssList = bssList;
            WlanInterface = wlanIface;
            bool hidden;
            Name = WlanTools.ToDisplayName(network.dot11Ssid, out hidden);
            IsHidden = hidden;
            isAdHoc = network.dot11BssType == Wlan.Dot11BssType.Independent;
            // Must run after Name and isAdHoc are set, because the type test uses both.
            NetworkType = GetNetworkType(bssList, isAdHoc, Name);
            NeedsPassword = network.dot11DefaultAuthAlgorithm != Wlan.Dot11AuthAlgorithm.IEEE80211_Open;
            // Only WRN500 networks get a built-in default password; every other type gets null.
            DefaultPassword = NetworkType == WlanNetworkType.WRN500 ? DefaultWRN500Password : null;
        }

        private static readonly string[] WRN500NetworkNames = { "simman" };
        private const string DefaultWRN500Password = "SimMan3G";
        private Wlan.WlanAvailableNetwork network;
        public WlanNetworkType NetworkType { get; private set; }
        public string Name { get; private set; }
        public string DefaultPassword { get; private set; }
        public bool NeedsPassword { get; private set; }
        public bool IsHidden { get; private set; }
        bool isAdHoc;
        private List<Wlan.WlanBssEntry> bssList;

        public bool IsAdHoc { get { return isAdHoc; } }

        /// <summary>
        /// Classifies by one BSS entry. A non ad hoc network whose lowercased name contains a
        /// listed substring is WRN500, and an ad hoc network is AdHoc. Otherwise the first six
        /// BSSID bytes, formatted as dashed uppercase hex such as AA-BB-CC-DD-EE-FF, are matched
        /// against three fixed prefixes.
        /// </summary>
        private static WlanNetworkType GetNetworkType(byte[] dot11Bssid, bool adhoc, string name)
        {
            var lowerName = name.ToLower();
            if (!adhoc)
            {
                foreach (var n in WRN500NetworkNames)
                {
                    if (lowerName.Contains(n))
                        return WlanNetworkType.WRN500;
                }

            }
            if (adhoc) return WlanNetworkType.AdHoc;
            if (dot11Bssid == null || dot11Bssid.Length == 0) return WlanNetworkType.Other;
            // BitConverter throws when the array has fewer than six bytes; only null and empty are
            // handled above.
            var bssidText = BitConverter.ToString(dot11Bssid, 0, 6);
            if (!adhoc && (bssidText.StartsWith("40-4A-03-C") || bssidText.StartsWith("00-12-0E-F") || bssidText.StartsWith("EC-F0-0E")))
                return WlanNetworkType.WRN500;
            return WlanNetworkType.Other;
        }

        /// <summary>
        /// Returns the first non-Other result over the matching BSS entries. With an empty list it
        /// returns Other even when the name would match, because the name test only runs per entry.
        /// </summary>
        private static WlanNetworkType GetNetworkType(List<Wlan.WlanBssEntry> bssList, bool adhoc, string name)
        {
            foreach (Wlan.WlanBssEntry bss in bssList)
            {
                var type = WlanNetwork.GetNetworkType(bss.dot11Bssid, adhoc, name);
                if (type != WlanNetworkType.Other)
                    return type;
            }
            return WlanNetworkType.Other;
        }

        /// <summary>
        /// Reads the flags of the network value passed to the constructor; a later change shows up
        /// only in the objects built by the next GetAvailableNetworks call.
        /// </summary>
        public bool IsConnected { get { return (network.flags & Wlan.WlanAvailableNetworkFlags.Connected) == Wlan.WlanAvailableNetworkFlags.Connected; } }

        public bool HasProfile { get { return (network.flags & Wlan.WlanAvailableNetworkFlags.HasProfile) == Wlan.WlanAvailableNetworkFlags.HasProfile; } }

        /// <summary>
        /// Does nothing when the network carries no profile name.
        /// </summary>
        public void DeleteProfile()
        {
            var profileName = network.profileName;
            if (string.IsNullOrEmpty(profileName))
                return;
            WlanInterface.DeleteProfile(profileName);
        }

        /// <summary>
        /// Takes the highest centre frequency over all BSS entries, converting kHz to MHz by
        /// integer division; for example 2437000 gives 2437. With no entries it returns 0.
        /// </summary>
        public uint GetCurrentFrequencyMHz()
        {
            uint max = 0;
            foreach (Wlan.WlanBssEntry bss in bssList)
            {
                var frequencyMHz = bss.chCenterFrequency / 1000;
                if (frequencyMHz > max) max = frequencyMHz;
            }
            return max;
        }

        /// <summary>
        /// Reports true on every return; an exception from the interface propagates to the caller.
        /// </summary>
        public bool Disconnect()
        {
            WlanInterface.Disconnect();
            return true;
        }

        /// <summary>
        /// Returns false only when CreateProfile returns false. When a profile already exists, the
        /// username and password are ignored.
        /// </summary>
        public bool BeginConnect(string username, string password)
        {
            string profileName;
            if (HasProfile)
            {
                profileName = network.profileName;
            }
            else
            {
                string profileXml;
                string eapUserXML = "";

                if (!WlanTools.CreateProfile(
                    network.dot11Ssid,
                    null,
                    network.dot11BssType,
                    network.dot11DefaultAuthAlgorithm,
                    network.dot11DefaultCipherAlgorithm,
                    username,
                    password,
                    out profileXml,
                    out eapUserXML,
                    out profileName
                    ))
                    return false;
                // CreateProfile sets profileName to the SSID text, and Connect below uses that
                // same name.
                WlanInterface.SetProfile(Wlan.WlanProfileFlags.AllUser, profileXml, true);
                // 802.1X credentials travel in a separate EAP user document rather than inside the
                // profile XML.
                if (!string.IsNullOrEmpty(username))
                {
                    WlanInterface.SetProfileEAPUserData(profileName, eapUserXML);
                }
            }

            // Connects by profile name, so this one call serves both the reused profile and the
            // newly stored one.
            WlanInterface.Connect(Wlan.WlanConnectionMode.Profile, Wlan.Dot11BssType.Any, profileName);
            return true;
        }

    }
}
