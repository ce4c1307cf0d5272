/*
 * Checks that WindowsSecurityDataService answers its antivirus, UAC and firewall queries from data
 * the test plants beforehand: uninstall entries, UAC and firewall policy values under
 * HKEY_LOCAL_MACHINE, and a FirewallProduct.txt file in a "wmi" folder beside the test binaries.
 * The service is built only after all of this is written. The finally block then removes the
 * planted entries and the file, so the machine is left as it was even when an assertion fails.
 */
using System;
using System.IO;
using Lleap.EventHub.Handler.Services.SecurityData.Windows;
using Microsoft.Win32;
using Serilog.Core;
using Xunit;

namespace Lleap.EventHub.Handler.Tests
{
    public class SecurityDataTests
    {
        private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        private const string Uac = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System";
        private const string Firewall = @"SYSTEM\CurrentControlSet\Services\SharedAccess\Parameters\FirewallPolicy\StandardProfile";

        [Fact]
        public void WindowsSecurityDataServiceReadsTheRegistryAndWmi()
        {
            var programs = new[] { "TestNorton360", "TestNortonSecurity", "TestTrendMicro", "TestEditor" };
            var displayNames = new[] { "Norton 360", "NORTON Security", "Trend Micro Maximum Security", "Text Editor" };
            var firewallFile = Path.Combine(Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wmi")).FullName, "FirewallProduct.txt");
            try
            {
                for (var i = 0; i < programs.Length; i++)
                    using (var program = Registry.LocalMachine.CreateSubKey(Uninstall + programs[i]))
                        program.SetValue("DisplayName", displayNames[i]);
                using (var uac = Registry.LocalMachine.CreateSubKey(Uac))
                    uac.SetValue("EnableLUA", 0, RegistryValueKind.DWord);
                using (var firewall = Registry.LocalMachine.CreateSubKey(Firewall))
                    firewall.SetValue("EnableFirewall", 1, RegistryValueKind.DWord);
                // The blank line separates two records, and the expected result holds exactly two
                // names, so an empty record must add nothing.
                File.WriteAllText(firewallFile, "displayName=Example Firewall\n\ndisplayName=Second Firewall\n");

                var service = new WindowsSecurityDataService(Logger.None);

                Assert.Equal(new[] { "Norton", "TrendMicro" }, service.GetInstalledAntiViruses());
                // EnableLUA set to 0 must read as UAC disabled.
                Assert.True(service.IsUacDisabled());
                Assert.Equal(new[] { "Example Firewall", "Second Firewall" }, service.GetFirewallAntiviruses());
                Assert.True(service.IsFirewallEnabled());

                using (var uac = Registry.LocalMachine.CreateSubKey(Uac))
                    uac.DeleteValue("EnableLUA");
                // With EnableLUA gone the result is null rather than false, so a missing value is
                // kept apart from an enabled one.
                Assert.Null(service.IsUacDisabled());
            }
            finally
            {
                foreach (var program in programs)
                    Registry.LocalMachine.DeleteSubKeyTree(Uninstall + program, false);
                using (var uac = Registry.LocalMachine.CreateSubKey(Uac))
                    uac.DeleteValue("EnableLUA", false);
                using (var firewall = Registry.LocalMachine.CreateSubKey(Firewall))
                    firewall.DeleteValue("EnableFirewall", false);
                File.Delete(firewallFile);
            }
        }
    }
}
