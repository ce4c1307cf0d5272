namespace Lleap.EventHub.Handler.FromUpdateService.Wlan
{
    /// <summary>
    /// Values are the ACM and MSM codes shifted to start at 100 and 200. Members rely on sequential
    /// numbering, so inserting or reordering a member breaks the mapping in GetNotification.
    /// </summary>
    internal enum WlanNotificationEnum
    {
        // Summary:
        //     The auto configuration module has been enabled on the interface.
        Acm_AutoconfEnabled = 100,
        // Summary:
        //     The auto configuration module has been disabled on the interface.
        Acm_AutoconfDisabled = 101,
        // Summary:
        //     Background scan has been enabled on the interface.
        Acm_BackgroundScanEnabled,
        // Summary:
        //     Background scan has been disabled on the interface.
        Acm_BackgroundScanDisabled,
        // Summary:
        //     The BSS type has been changed on the interface.
        Acm_BssTypeChange,
        // Summary:
        //     A change in the power setting has occurred on a powered down 802.11 device.
        Acm_PowerSettingChange,
        // Summary:
        //     The interface has completed scanning for networks. A list of available networks
        //     is now available.
        Acm_ScanComplete,
        // Summary:
        //     The interface has failed to scan for networks.
        Acm_ScanFail,
        // Summary:
        //     The interface has started a connection to a network. Additional notifications
        //     will report the progress of the operation.
        Acm_ConnectionStart,
        // Summary:
        //     The interface has completed the connection attempt to a network.
        Acm_ConnectionComplete,
        // Summary:
        //     The interface has failed to connect to a network.
        Acm_ConnectionAttemptFail,
        // Summary:
        //     The filter potentially allowing connection to a network has changed.
        Acm_FilterListChange,
        // Summary:
        //     A wireless adapter has arrived. If the adapter is not enabled, the Windows Wireless
        //     Configuration Service will attempt to enable the interface.
        Acm_InterfaceArrival,
        // Summary:
        //     A wireless adapter has been removed. The module state machine will be destroyed
        //     and the profiles and it's associated data will be erased.
        Acm_InterfaceRemoval,
        // Summary:
        //     A new profile has become the new profile to connect to.
        Acm_ProfileChange,
        // Summary:
        //     A profile name has changed.
        Acm_ProfileNameChange,
        // Summary:
        //     The interface failed to connect to any profile.
        Acm_ProfilesExhausted,
        // Summary:
        //     No networks are in range.
        Acm_NetworkNotAvailable,
        // Summary:
        //     A profiles network has responded to probes and is now within range.
        Acm_NetworkAvailable,
        // Summary:
        //     The interface started the disconnect process.
        Acm_Disconnecting,
        // Summary:
        //     The interface completed the disconnect process.
        Acm_Disconnected,
        // Summary:
        //     Adhoc network formation state has changed.
        Acm_AdhocNetworkStateChange,
        // Summary:
        //     The interface started to associate to a network.
        Msm_Associating = 200,
        // Summary:
        //     The interface has successfully associated to a network.
        Msm_Associated,
        // Summary:
        //     Starting to authenticate either the 802.11 association or an EAPOL session.
        Msm_Authenticating,
        // Summary:
        //     The interface has completed association, authentication, and other connection
        //     pre-requisites and is ready to send data.
        Msm_Connected,
        // Summary:
        //     Starting to roam from the current connected network.
        Msm_RoamingStart,
        // Summary:
        //     Completed roaming from a connected network to a new or the same network.
        Msm_RoamingEnd,
        // Summary:
        //     The radio state has changed on the interface.
        Msm_RadioStateChange,
        // Summary:
        //     Signal strength has changed.
        Msm_SignalQualityChange,
        // Summary:
        //     Starting to disassociate from the current network.
        Msm_Disassociating,
        // Summary:
        //     The interface has disconnected from the associated network.
        Msm_Disconnected,
        // Summary:
        //     A peer has sent an association request on an Ad-hoc network.
        Msm_PeerJoin,
        // Summary:
        //     A peer has sent a disassociation indication on an Ad-hoc network.
        Msm_PeerLeave,
        // Summary:
        //     This indicates the 802.11 wireless adapter has been removed.
        Msm_AdapterRemoval,
        // Summary:
        //     The operating mode of the adapter has changed.
        Msm_AdapterOperationModeChange
    }
}
