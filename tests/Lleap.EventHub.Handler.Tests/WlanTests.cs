/*
 * Registers two WLAN profiles that differ only in BSS type on the machine's wireless interface,
 * checks that the auto-connect list holds just the infrastructure one, then deletes both. A second
 * test checks the authentication value that WlanTools writes into generated profile XML.
 */
using System.Linq;
using Lleap.EventHub.Handler.FromUpdateService.Wlan;
using Xunit;

namespace Lleap.EventHub.Handler.Tests
{
    public class WlanTests
    {
        [Fact]
        public void OnlyInfrastructureProfilesConnectAutomatically()
        {
            // Single() throws unless exactly one wireless interface exists.
            var wlanInterface = new WlanClient().Interfaces.Single();
            var networks = new[] { ("Office", Dot11BssType.Infrastructure), ("Workshop", Dot11BssType.Independent) };
            foreach (var (name, type) in networks)
            {
                WlanTools.CreateProfile(WlanTools.FromName(name), null, type, Dot11AuthAlgorithm.RSNA_PSK, Dot11CipherAlgorithm.CCMP,
                    null, "secret", out var profileXml, out _, out _);
                wlanInterface.SetProfile(WlanProfileFlags.AllUser, profileXml, true);
            }

            try
            {
                Assert.Equal(new[] { "Office" }, WlanFactory.CreateWlanNetworkList().GetAutoConnectProfiles());
            }
            finally
            {
                // Profiles are removed by name, the same name passed to FromName when they were
                // created.
                foreach (var (name, _) in networks)
                    wlanInterface.DeleteProfile(name);
            }
        }

        [Fact]
        public void WpaPersonalProfileUsesTheSchemaAuthenticationValue()
        {
            WlanTools.CreateProfile(WlanTools.FromName("Lab"), null, Dot11BssType.Infrastructure, Dot11AuthAlgorithm.WPA_PSK, Dot11CipherAlgorithm.TKIP,
                null, "secret", out var profileXml, out _, out _);

            // The enum member WPA_PSK must appear as "WPAPSK", the value the profile schema
            // expects.
            Assert.Contains("<authentication>WPAPSK</authentication>", profileXml);
        }
    }
}
