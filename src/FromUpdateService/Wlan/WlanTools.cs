/*
 * Collects helpers for the wireless layer. They create a WlanClient and turn its Win32 errors into
 * WlanAvailability, and read the SSID an adapter is connected to. They also convert frequency to
 * channel and dBm to a percentage, convert SSIDs to and from display names and hex, and write WLAN
 * profile XML. CreateProfile maps SSID, BSS type, authentication and cipher into a profile
 * document. It adds a shared key for password networks, or a PEAP section with inner MSCHAPv2 and
 * a matching EAP user credential document when a username is given for RSNA. WlanReconnect is a
 * plain value of interface, profile and SSID.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;
using System.Xml;

namespace Lleap.EventHub.Handler.FromUpdateService.Wlan
{
    internal static class WlanTools
    {

        /// <summary>
        /// Returns null when no adapter matches the interface id or on any error. SSID bytes are
        /// decoded as UTF-8, as elsewhere.
        /// </summary>
        internal static string GetCurrentlyConnectedSSID(NetworkInterface nif)
        {
            try
            {
                // NetworkInterface.Id is parsed as a GUID; an id in another format throws and so
                // yields null.
                var guid = new Guid(nif.Id);
                // Each call opens its own client, independent of any WlanNetworkList instance.
                var client = new WlanClient();
                foreach (WlanClient.WlanInterface wlanIface in client.Interfaces)
                {
                    if (wlanIface.InterfaceGuid.Equals(guid))
                    {
                        var ssid = wlanIface.CurrentConnection.wlanAssociationAttributes.dot11Ssid;
                        // Only SSIDLength bytes are decoded, because the SSID buffer can hold more
                        // bytes than the name.
                        return new string(Encoding.UTF8.GetChars(ssid.SSID, 0, (int)ssid.SSIDLength));
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Only an E_FAIL error carrying one of the two native codes maps to a specific state.
        /// Every other combination is GeneralError, for example native code 1062 under any other
        /// ErrorCode.
        /// </summary>
        internal static WlanAvailability AnalyseException(System.ComponentModel.Win32Exception ex)
        {
            if (ex.ErrorCode == -2147467259) // E_FAIL
            {
                if (ex.NativeErrorCode == 1062) // ERROR_SERVICE_NOT_ACTIVE
                {
                    return WlanAvailability.ServiceNotStarted;
                }
                else if (ex.NativeErrorCode == -2144067582) // ERROR_NDIS_DOT11_POWER_STATE_INVALID
                {
                    return WlanAvailability.PoweredDown;
                }
            }
            return WlanAvailability.GeneralError;
        }

        /// <summary>
        /// Returns null together with the analysed state when construction throws a Win32Exception;
        /// any other exception propagates to the caller.
        /// </summary>
        internal static WlanClient CreateWlanClient(out WlanAvailability availability)
        {
            availability = WlanAvailability.GeneralError;

            WlanClient client = null;
            try
            {
                client = new WlanClient();
                availability = WlanAvailability.Available;
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                availability = AnalyseException(ex);
            }
            return client;
        }
        /*
         Frequency channel conversion
         2.4Ghz channels, 2407 + (signalChannel * 5)
         4.9Ghz channels, 4000 + (signalChannel * 5)
         5Ghz channels, 5000 + (signalChannel * 5)
         2.4Ghz 14, 2484
        */
        public static uint GetChannelFromFrequency(uint f)
        {
            // Ranges are checked in order. For example 2437 MHz gives (2437 - 2407) / 5 = 6, 5180
            // gives 36 and 4920 gives 184. Integer division truncates frequencies between
            // channels. Anything outside the ranges, including exactly 5000 and 5900, gives 0.
            if (f > 2400 && f < 2484)
                return (f - 2407) / 5;
            if (f >= 4915 && f <= 4980)
                return (f - 4000) / 5;
            if (f > 5000 && f < 5900)
                return (f - 5000) / 5;
            // 2484 is excluded from the first range, so it lands here, and every value up to 2495
            // also counts as channel 14.
            if (f >= 2484 && f <= 2495)
                return 14;
            return 0;
        }

        /// <summary>
        /// Maps dBm linearly, so -100 gives 0 and -75 gives ((-75 + 100) / 50) * 100 = 50. Values
        /// outside the range are clamped, so -30 gives 100 and -120 gives 0, and the cast truncates
        /// fractions.
        /// </summary>
        public static int GetSignalQualityFromDbm(int signalStrengthDbm)
        {
            var range = 50; // Standard range used
            // -50 dbm is 100% for instance. 
            int signalStrengthPercentage = (int)(((signalStrengthDbm + range * 2) / (double)range) * 100);
            if (signalStrengthPercentage < 0) signalStrengthPercentage = 0; else if (signalStrengthPercentage > 100) signalStrengthPercentage = 100;
            return signalStrengthPercentage;
        }

        /// <summary>
        /// Encodes the name as UTF-8 and sets the length to the byte count; for example, three
        /// ASCII letters plus one two-byte character give length 5.
        /// </summary>
        public static Wlan.Dot11Ssid FromName(string name)
        {
            var bytes = System.Text.Encoding.UTF8.GetBytes(name);
            return new Wlan.Dot11Ssid { SSID = bytes, SSIDLength = (uint)bytes.Length };
        }

        /// <summary>
        /// An empty SSID, or one whose first byte is zero, is hidden and shown as the literal text
        /// Hidden. Callers test the out flag rather than the text, since a real network could carry
        /// that name.
        /// </summary>
        public static string ToDisplayName(Wlan.Dot11Ssid ssid, out bool hidden)
        {
            hidden = false;
            if (ssid.SSIDLength == 0 || ssid.SSIDLength > 0 && ssid.SSID[0] == 0)
            {
                hidden = true;
                return "Hidden";
            }
            return System.Text.Encoding.UTF8.GetString(ssid.SSID, 0, (int)ssid.SSIDLength);
        }

        /// <summary>
        /// Gives the SSID bytes as uppercase hex with no separators, for example bytes 0x41 0x42
        /// give 4142; an empty SSID gives null.
        /// </summary>
        public static string ToProfile(Wlan.Dot11Ssid ssid)
        {
            if (ssid.SSIDLength == 0)
                return null;
            return BitConverter.ToString(ssid.SSID, 0, (int)ssid.SSIDLength).Replace("-", "");
        }

        /// <summary>
        /// Any algorithm not listed throws ApplicationException. CreateProfile does not catch it,
        /// so BeginConnect throws rather than returning false.
        /// </summary>
        public static string ToProfile(Wlan.Dot11AuthAlgorithm auth)
        {
            switch (auth)
            {
                case Wlan.Dot11AuthAlgorithm.IEEE80211_Open:
                    return "open";
                case Wlan.Dot11AuthAlgorithm.IEEE80211_SharedKey:
                    return "shared";
                case Wlan.Dot11AuthAlgorithm.RSNA:
                    return "WPA2";
                case Wlan.Dot11AuthAlgorithm.RSNA_PSK:
                    return "WPA2PSK";
                case Wlan.Dot11AuthAlgorithm.WPA:
                    return "WPA";
                case Wlan.Dot11AuthAlgorithm.WPA_PSK:
                    return "WPAPSK";
            }
            throw new ApplicationException(string.Format("Unable to write authentication algorithm to profile: '{0}'", auth.ToString()));
        }

        /// <summary>
        /// WEP40, WEP104 and WEP all become WEP, and CCMP becomes AES; any other cipher throws in
        /// the same way as the authentication mapping.
        /// </summary>
        public static string ToProfile(Wlan.Dot11CipherAlgorithm cipher)
        {
            switch (cipher)
            {
                case Wlan.Dot11CipherAlgorithm.None:
                    return "none";
                case Wlan.Dot11CipherAlgorithm.WEP40:
                case Wlan.Dot11CipherAlgorithm.WEP104:
                case Wlan.Dot11CipherAlgorithm.WEP:
                    return "WEP";
                case Wlan.Dot11CipherAlgorithm.TKIP:
                    return "TKIP";
                case Wlan.Dot11CipherAlgorithm.CCMP:
                    return "AES";
            }
            throw new ApplicationException(string.Format("Unable to write cipher algorithm to profile: '{0}'", cipher.ToString()));
        }

        /// <summary>
        /// Only the plain WEP value uses networkKey; WEP40, WEP104 and all other ciphers fall
        /// through to passPhrase.
        /// </summary>
        private static string ToKeyType(Wlan.Dot11CipherAlgorithm cipher)
        {
            switch (cipher)
            {
                case Wlan.Dot11CipherAlgorithm.WEP:
                    return "networkKey";
            }
            return "passPhrase";
        }

        /// <summary>
        /// Builds the profile XML in memory and, for 802.1X, a separate EAP user credential
        /// document. profileName is the SSID decoded as UTF-8, which BeginConnect then connects by.
        /// Every completed path returns true; failures surface as exceptions from the mappings or
        /// the writer.
        /// </summary>
        internal static bool CreateProfile(
            Wlan.Dot11Ssid ssid,
            bool? autoConnect,
            Wlan.Dot11BssType type,
            Wlan.Dot11AuthAlgorithm auth,
            Wlan.Dot11CipherAlgorithm cipher,
            string username,
            string password,
            out string profileXml,
            out string eapUserXML,
            out string profileName
            )
        {
            profileXml = null;
            profileName = null;

            // A null autoConnect means auto for infrastructure and manual for ad hoc; further
            // down, even an explicit true is forced to manual for ad hoc.
            if (autoConnect == null)
                autoConnect = type != Wlan.Dot11BssType.Independent;

            // 802.1X is used only when a username is given and authentication is RSNA; a username
            // with RSNA_PSK or WPA still produces a shared-key profile.
            bool useOneX = !string.IsNullOrEmpty(username) && (auth == Wlan.Dot11AuthAlgorithm.RSNA);


            using (var ms = new MemoryStream())
            {
                var settings = new System.Xml.XmlWriterSettings();
                settings.Indent = true;
                // UTF-8 without a byte order mark, so the decoded string does not start with a BOM
                // character.
                settings.Encoding = new UTF8Encoding(false);
                using (var w = XmlWriter.Create(ms, settings))
                {
                    w.WriteStartDocument();
                    w.WriteStartElement("WLANProfile", "http://www.microsoft.com/networking/WLAN/profile/v1");
                    var name = System.Text.Encoding.UTF8.GetString(ssid.SSID, 0, (int)ssid.SSIDLength);
                    w.WriteStartElement("name");
                    w.WriteCData(name);
                    w.WriteEndElement();
                    profileName = name;
                    // The name element holds the decoded text, while the SSID element carries the
                    // exact bytes in hex, so the bytes are kept even when the text cannot show
                    // them.
                    var ssidHex = ToProfile(ssid);

                    w.WriteStartElement("SSIDConfig");
                    w.WriteStartElement("SSID");
                    w.WriteElementString("hex", ssidHex);
                    w.WriteEndElement();
                    w.WriteEndElement();
                    Debug.Assert(type != Wlan.Dot11BssType.Any); // Cannot set it to any apparently
                    // Independent becomes IBSS; every other BSS type becomes ESS.
                    w.WriteElementString("connectionType", type == Wlan.Dot11BssType.Independent ? "IBSS" : "ESS");
                    if (type == Wlan.Dot11BssType.Independent) autoConnect = false;
                    w.WriteElementString("connectionMode", autoConnect == true ? "auto" : "manual");
                    w.WriteStartElement("MSM");
                    w.WriteStartElement("security"); // Authentication              
                    w.WriteStartElement("authEncryption");
                    w.WriteElementString("authentication", ToProfile(auth));
                    w.WriteElementString("encryption", ToProfile(cipher));
                    w.WriteElementString("useOneX", useOneX ? "true" : "false");
                    w.WriteEndElement();
                    // A sharedKey block is written for each non-open network without 802.1X, with
                    // the password as unprotected key material; a null password gives an empty
                    // CDATA block.
                    if (useOneX == false && (auth != Wlan.Dot11AuthAlgorithm.IEEE80211_Open))
                    {
                        w.WriteStartElement("sharedKey");
                        w.WriteElementString("keyType", ToKeyType(cipher));
                        w.WriteElementString("protected", "false");
                        w.WriteStartElement("keyMaterial");
                        w.WriteCData(password);
                        w.WriteEndElement();
                        w.WriteEndElement(); //sharedKey
                    }
                    if (useOneX)
                    {
                        // The PMK cache settings and the OneX block are written only for 802.1X.
                        w.WriteElementString("PMKCacheMode", "enabled");
                        w.WriteElementString("PMKCacheTTL", "720");
                        w.WriteElementString("PMKCacheSize", "128");
                        w.WriteElementString("preAuthMode", "disabled");
                        // Configures PEAP (type 25) with inner MSCHAPv2 (type 26) that does not
                        // use Windows logon credentials; server validation stays on, and prompting
                        // is allowed when the server CA is not found.
                        w.WriteStartElement("OneX", "http://www.microsoft.com/networking/OneX/v1");
                        w.WriteElementString("authMode", "user");
                        w.WriteStartElement("EAPConfig");
                        w.WriteStartElement("EapHostConfig", "http://www.microsoft.com/provisioning/EapHostConfig");
                        w.WriteStartElement("EapMethod");
                        w.WriteElementString("Type", "http://www.microsoft.com/provisioning/EapCommon", "25"); // PEAP
                        w.WriteElementString("VendorId", "http://www.microsoft.com/provisioning/EapCommon", "0");
                        w.WriteElementString("VendorType", "http://www.microsoft.com/provisioning/EapCommon", "0");
                        w.WriteElementString("AuthorId", "http://www.microsoft.com/provisioning/EapCommon", "0");
                        w.WriteEndElement();
                        w.WriteStartElement("Config", "http://www.microsoft.com/provisioning/EapHostConfig");
                        w.WriteStartElement("Eap", "http://www.microsoft.com/provisioning/BaseEapConnectionPropertiesV1");
                        w.WriteElementString("Type", "25");
                        w.WriteStartElement("EapType", "http://www.microsoft.com/provisioning/MsPeapConnectionPropertiesV1");
                        w.WriteStartElement("ServerValidation");
                        w.WriteElementString("DisableUserPromptForServerValidation", "false");
                        // Left empty, so the profile lists no server names.
                        w.WriteStartElement("ServerNames");
                        w.WriteEndElement();
                        w.WriteEndElement();
                        w.WriteElementString("FastReconnect", "true");
                        w.WriteElementString("InnerEapOptional", "false");
                        w.WriteStartElement("Eap", "http://www.microsoft.com/provisioning/BaseEapConnectionPropertiesV1");
                        w.WriteElementString("Type", "26");
                        w.WriteStartElement("EapType", "http://www.microsoft.com/provisioning/MsChapV2ConnectionPropertiesV1");
                        w.WriteElementString("UseWinLogonCredentials", "false");
                        w.WriteEndElement();
                        w.WriteEndElement();
                        w.WriteElementString("EnableQuarantineChecks", "false");
                        w.WriteElementString("RequireCryptoBinding", "false");
                        w.WriteStartElement("PeapExtensions");
                        w.WriteElementString("PerformServerValidation", "http://www.microsoft.com/provisioning/MsPeapConnectionPropertiesV2", "true");
                        w.WriteElementString("AcceptServerName", "http://www.microsoft.com/provisioning/MsPeapConnectionPropertiesV2", "false");
                        w.WriteStartElement("PeapExtensionsV2", "http://www.microsoft.com/provisioning/MsPeapConnectionPropertiesV2");
                        w.WriteElementString("AllowPromptingWhenServerCANotFound", "http://www.microsoft.com/provisioning/MsPeapConnectionPropertiesV3", "true");
                        w.WriteEndElement();
                        w.WriteEndElement();
                        w.WriteEndElement();
                        w.WriteEndElement();
                        w.WriteEndElement();
                        w.WriteEndElement();
                        w.WriteEndElement();
                        w.WriteEndElement();
                        w.WriteEndElement();

                    }
                    // The 802.1X branch ends one element more than it opens (security), so the two
                    // ends here close MSM and the root. Without that branch they close security
                    // and MSM, and WriteEndDocument closes the root still open.
                    w.WriteEndElement();


                    w.WriteEndElement();
                    w.WriteEndDocument();
                }
                // Decoded only after the writer is disposed, which flushes its buffered output
                // into the stream.
                profileXml = System.Text.Encoding.UTF8.GetString(ms.ToArray());
            }
            // Every profile without 802.1X gets a null EAP user document.
            if (!useOneX)
            {
                eapUserXML = null;
            }
            else
            {
                using (var ms = new MemoryStream())
                {
                    var settings = new System.Xml.XmlWriterSettings();
                    settings.Indent = true;
                    settings.Encoding = new UTF8Encoding(false);
                    using (var w = XmlWriter.Create(ms, settings))
                    {
                        w.WriteStartDocument();
                        // Declares the namespace prefixes up front, then places the username, the
                        // password and an empty logon domain under MSCHAPv2 credentials inside a
                        // PEAP method entry.
                        w.WriteStartElement("EapHostUserCredentials", "http://www.microsoft.com/provisioning/EapHostUserCredentials");
                        w.WriteAttributeString("xmlns", "eapCommon", null, "http://www.microsoft.com/provisioning/EapCommon");
                        w.WriteAttributeString("xmlns", "baseEap", null, "http://www.microsoft.com/provisioning/BaseEapMethodUserCredentials");
                        w.WriteStartElement("EapMethod");
                        w.WriteElementString("eapCommon", "Type", null, "25");
                        w.WriteElementString("eapCommon", "AuthorId", null, "0");
                        w.WriteEndElement();
                        w.WriteStartElement("Credentials");
                        w.WriteAttributeString("xmlns", "eapUser", null, "http://www.microsoft.com/provisioning/EapUserPropertiesV1");
                        w.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                        w.WriteAttributeString("xmlns", "baseEap", null, "http://www.microsoft.com/provisioning/BaseEapUserPropertiesV1");
                        w.WriteAttributeString("xmlns", "MsPeap", null, "http://www.microsoft.com/provisioning/MsPeapUserPropertiesV1");
                        w.WriteAttributeString("xmlns", "MsChapV2", null, "http://www.microsoft.com/provisioning/MsChapV2UserPropertiesV1");
                        w.WriteStartElement("baseEap", "Eap", null);
                        w.WriteElementString("baseEap", "Type", null, "26"); // MSCHAPv2
                        w.WriteStartElement("MsChapV2", "EapType", null);
                        w.WriteElementString("MsChapV2", "Username", null, username);
                        w.WriteElementString("MsChapV2", "Password", null, password);
                        w.WriteElementString("MsChapV2", "LogonDomain", null, "");
                        w.WriteEndElement();
                        w.WriteEndElement();
                        w.WriteEndElement();
                        w.WriteEndDocument();
                    }
                    eapUserXML = System.Text.Encoding.UTF8.GetString(ms.ToArray());
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Holds one interface name, profile name and SSID; it is the element type of the lists passed
    /// to and returned by IWlanReconnection.
    /// </summary>
    struct WlanReconnect
    {
        public string InterfaceName { get; set; }
        public string Profile { get; set; }
        public string SSID { get; set; }
    }
}
