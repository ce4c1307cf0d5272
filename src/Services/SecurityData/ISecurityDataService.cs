/*
 * Reports antivirus names, UAC status and firewall status; the nullable results allow a third
 * outcome besides true and false.
 */
using System.Collections.Generic;

namespace Lleap.EventHub.Handler.Services.SecurityData
{
    public interface ISecurityDataService
    {
        IEnumerable<string> GetInstalledAntiViruses();
        bool? IsUacDisabled();
        IEnumerable<string> GetFirewallAntiviruses();
        bool? IsFirewallEnabled();
    }
}
