// Stand-in for the wrapper of the Windows WLAN service, a device this machine lacks. It stands
// for one WLAN interface with no radio: scans find no networks, connecting changes nothing, and
// profiles live in memory for the process.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Xml.Linq;

namespace Lleap.EventHub.Handler.FromUpdateService.Wlan
{
    public class WlanClient
    {
        private static readonly WlanInterface[] OneInterface = { new WlanInterface() };

        public WlanInterface[] Interfaces => OneInterface;

        public class WlanInterface
        {
            private const int ErrorInvalidState = 5023;
            private const int ErrorAlreadyExists = 183;
            private const int ErrorNotFound = 1168;

            private readonly Dictionary<string, string> _profiles = new Dictionary<string, string>();

            /// <summary>
            /// Never raised in this stub; the real wrapper raises it for notifications from the
            /// WLAN service.
            /// </summary>
            public event Action<WlanNotificationData> WlanNotification;

            public Guid InterfaceGuid { get; } = Guid.NewGuid();

            /// <summary>No network adapter stands behind this interface.</summary>
            public NetworkInterface NetworkInterface => null;

            /// <summary>Never connected, so this throws as the Windows service does.</summary>
            public WlanConnectionAttributes CurrentConnection => throw new Win32Exception(ErrorInvalidState);

            /// <summary>
            /// Returns at once in this stub, where the real wrapper asks the WLAN service to start
            /// a scan.
            /// </summary>
            public void Scan()
            {
            }

            public WlanAvailableNetwork[] GetAvailableNetworkList(int flags) => new WlanAvailableNetwork[0];

            public WlanBssEntry[] GetNetworkBssList() => new WlanBssEntry[0];

            /// <summary>
            /// Does nothing in this stub, so the connection never changes; the real wrapper asks
            /// the WLAN service to connect with the named profile.
            /// </summary>
            public void Connect(WlanConnectionMode connectionMode, Dot11BssType bssType, string profile)
            {
            }

            /// <summary>
            /// Likewise does nothing here, where the real wrapper asks the service to disconnect
            /// the interface.
            /// </summary>
            public void Disconnect()
            {
            }

            /// <summary>Stores the profile under the name in its name element.</summary>
            public void SetProfile(WlanProfileFlags flags, string profileXml, bool overwrite)
            {
                var name = XDocument.Parse(profileXml).Root.Elements().First(e => e.Name.LocalName == "name").Value;
                lock (_profiles)
                {
                    if (!overwrite && _profiles.ContainsKey(name))
                        throw new Win32Exception(ErrorAlreadyExists);
                    _profiles[name] = profileXml;
                }
            }

            public void SetProfileEAPUserData(string profileName, string userDataXml)
            {
            }

            public WlanProfileInfo[] GetProfiles()
            {
                lock (_profiles)
                    return _profiles.Keys.Select(name => new WlanProfileInfo { profileName = name }).ToArray();
            }

            public string GetProfileXml(string profileName)
            {
                lock (_profiles)
                    return _profiles.TryGetValue(profileName, out var xml) ? xml : throw new Win32Exception(ErrorNotFound);
            }

            public void DeleteProfile(string profileName)
            {
                lock (_profiles)
                    if (!_profiles.Remove(profileName))
                        throw new Win32Exception(ErrorNotFound);
            }
        }
    }

    public struct Dot11Ssid
    {
        public uint SSIDLength;
        public byte[] SSID;
    }

    public enum Dot11BssType
    {
        Infrastructure = 1,
        Independent = 2,
        Any = 3
    }

    public enum Dot11AuthAlgorithm
    {
        IEEE80211_Open = 1,
        IEEE80211_SharedKey = 2,
        WPA = 3,
        WPA_PSK = 4,
        RSNA = 6,
        RSNA_PSK = 7
    }

    public enum Dot11CipherAlgorithm
    {
        None = 0,
        WEP40 = 1,
        TKIP = 2,
        CCMP = 4,
        WEP104 = 5,
        WEP = 0x101
    }

    [Flags]
    public enum WlanAvailableNetworkFlags
    {
        Connected = 1,
        HasProfile = 2
    }

    public struct WlanAvailableNetwork
    {
        public string profileName;
        public Dot11Ssid dot11Ssid;
        public Dot11BssType dot11BssType;
        public bool networkConnectable;
        public Dot11AuthAlgorithm dot11DefaultAuthAlgorithm;
        public Dot11CipherAlgorithm dot11DefaultCipherAlgorithm;
        public WlanAvailableNetworkFlags flags;
    }

    public struct WlanBssEntry
    {
        public Dot11Ssid dot11Ssid;
        public byte[] dot11Bssid;
        public uint chCenterFrequency;
    }

    public enum WlanNotificationSource
    {
        ACM = 8,
        MSM = 16
    }

    public struct WlanNotificationData
    {
        public WlanNotificationSource notificationSource;
        public int notificationCode;
    }

    public struct WlanProfileInfo
    {
        public string profileName;
    }

    public enum WlanProfileFlags
    {
        AllUser = 0
    }

    public enum WlanConnectionMode
    {
        Profile = 0
    }

    public struct WlanAssociationAttributes
    {
        public Dot11Ssid dot11Ssid;
    }

    public struct WlanConnectionAttributes
    {
        public WlanAssociationAttributes wlanAssociationAttributes;
    }
}
