/*
 * Declares the contracts of the wireless layer: a single network that reports its state and can
 * connect with optional EAP credentials, disconnect and rescan; a network list that enumerates
 * networks, reports adapter availability, scans and raises notifications; a connection-state enum;
 * and a disposable reconnection contract driven by a list of WlanReconnect entries.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Lleap.EventHub.Handler.FromUpdateService.Wlan
{
    internal interface IWlanNetwork
    {
        NetworkInterface NetworkInterface { get; }
        WlanNetworkType NetworkType { get; }
        string Name { get; }
        bool IsAdHoc { get; }
        bool IsConnected { get; }
        bool HasProfile { get; }
        bool NeedsPassword { get; }
        string DefaultPassword { get; }
        void DeleteProfile();
        bool IsHidden { get; }

        /// <summary>
        /// If username is null, don't use EAP/802.1x
        /// </summary>
        bool BeginConnect(string username, string password);
        bool Disconnect();
        uint GetCurrentFrequencyMHz();
        bool Rescan();
    }
    internal interface IWlanNetworkList
    {
        /// <summary>
        /// In WlanNetworkList, flags is built by ORing bits as networks are seen, and the
        /// collection is returned even after an error, so both may be partial.
        /// </summary>
        ICollection<IWlanNetwork> GetAvailableNetworks(out WlanNetworkStatusFlags flags);
        WlanAvailability Availability { get; }
        void EnableNotification(bool enable);
        event Action<WlanNetworkList.WlanNotificationObject> Notification;

        void Scan();
        ICollection<string> GetAutoConnectProfiles();

    }
    internal enum WlanConnectionState
    {
        NotStarted,
        Started,
        Failed,
        Succeeded
    }
    internal interface IWlanReconnection : IDisposable
    {

        void StartScanning(List<WlanReconnect> list);
        void StopScanning();
        List<WlanReconnect> GetReconnectionList();
    }
}
