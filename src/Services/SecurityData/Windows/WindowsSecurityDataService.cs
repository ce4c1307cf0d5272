using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Microsoft.Win32;
using Serilog;

namespace Lleap.EventHub.Handler.Services.SecurityData.Windows
{
    /// <summary>
    /// Reads the security data from the registry and WMI. When a source fails, the error is logged
    /// and the answer is empty, or null (unknown).
    /// </summary>
    public class WindowsSecurityDataService : ISecurityDataService
    {
        private const string LocalMachine = @"HKEY_LOCAL_MACHINE\";
        private const string UninstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string UacKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System";
        private const string FirewallKeyPath = @"SYSTEM\CurrentControlSet\Services\SharedAccess\Parameters\FirewallPolicy\StandardProfile";

        private readonly ILogger _logger;

        public WindowsSecurityDataService(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// The well-known antiviruses whose name, ignoring case, appears in the display name
        /// (spaces removed) of an installed program; each once.
        /// </summary>
        public IEnumerable<string> GetInstalledAntiViruses()
        {
            return Read(nameof(GetInstalledAntiViruses), Enumerable.Empty<string>(), () =>
            {
                using (var uninstallKey = Registry.LocalMachine.OpenSubKey(UninstallKeyPath))
                {
                    var displayNames = (uninstallKey?.GetSubKeyNames() ?? new string[0])
                        .Select(name => Registry.GetValue(LocalMachine + UninstallKeyPath + @"\" + name, "DisplayName", null) as string)
                        .Where(displayName => displayName != null)
                        .Select(displayName => displayName.Replace(" ", ""))
                        .ToList();

                    return Enum.GetNames(typeof(WellKnownAntiViruses))
                        .Where(antiVirus => displayNames.Any(displayName =>
                            displayName.IndexOf(antiVirus, StringComparison.OrdinalIgnoreCase) >= 0))
                        .ToList();
                }
            });
        }

        /// <summary>
        /// EnableLUA 0 means UAC is disabled; no value means unknown.
        /// </summary>
        public bool? IsUacDisabled()
        {
            return Read(nameof(IsUacDisabled), null, () => ReadFlag(UacKeyPath, "EnableLUA", 0));
        }

        public IEnumerable<string> GetFirewallAntiviruses()
        {
            return Read(nameof(GetFirewallAntiviruses), Enumerable.Empty<string>(), () =>
            {
                using (var searcher = new ManagementObjectSearcher(@"root\SecurityCenter2", "SELECT displayName FROM FirewallProduct"))
                using (var products = searcher.Get())
                    return products.Cast<ManagementObject>().Select(product => product["displayName"]?.ToString()).ToList();
            });
        }

        /// <summary>
        /// EnableFirewall 1 means the firewall is enabled; no value means unknown.
        /// </summary>
        public bool? IsFirewallEnabled()
        {
            return Read(nameof(IsFirewallEnabled), null, () => ReadFlag(FirewallKeyPath, "EnableFirewall", 1));
        }

        private static bool? ReadFlag(string keyPath, string valueName, int trueValue)
        {
            var value = Registry.GetValue(LocalMachine + keyPath, valueName, null);

            return value == null ? (bool?)null : Convert.ToInt32(value) == trueValue;
        }

        private T Read<T>(string name, T failedAnswer, Func<T> read)
        {
            try
            {
                return read();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "{SecurityData} could not be read", name);
                return failedAnswer;
            }
        }
    }
}
