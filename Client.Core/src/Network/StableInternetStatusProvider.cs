/*
 * Derives a three-level network status from device connectivity reports: Disconnected without
 * internet access, Online on gaining it, and StableOnline once Online has lasted the stability
 * duration (60 seconds by default) without a reset. All state is guarded by one lock. Status
 * changes are queued inside the lock and delivered to StatusChanged outside it by one draining
 * thread at a time, in queue order. A generation counter makes callbacks from superseded timers do
 * nothing. It also reports how long the device has been online since the last reset.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Client.Core.Network;

public sealed class StableInternetStatusProvider : IInternetStatusProvider, IOnlineDurationProvider, IDisposable {
    private static readonly TimeSpan RequiredStabilityDuration = TimeSpan.FromSeconds(60);

    private readonly Lock _stateLock = new();
    private readonly IDeviceConnectivityProvider _deviceConnectivityProvider;
    private readonly TimeProvider _timeProvider;
    private readonly TimeSpan _stabilityDuration;
    /// <summary>
    /// Statuses awaiting delivery, filled under the lock and drained by
    /// DeliverPendingNotifications.
    /// </summary>
    private readonly Queue<NetworkStatus> _pendingNotifications = new();

    private NetworkStatus _currentStatus;
    /// <summary>
    /// TimeProvider timestamp of the last switch to Online; null while Disconnected.
    /// </summary>
    private long? _onlineSinceTimestamp;
    private ITimer? _stabilityTimer;
    /// <summary>
    /// Incremented by every cancel; a timer callback carrying an older value returns without
    /// effect, even if it was already running when its timer was disposed.
    /// </summary>
    private long _stabilityGeneration;
    private HashSet<NetworkConnectionType> _lastRecordedNetworkConnectionTypes;
    /// <summary>
    /// True while one thread drains the queue; other threads only enqueue, so handlers never run
    /// concurrently and a handler that triggers a change does not recurse.
    /// </summary>
    private bool _isNotifying;
    private bool _disposed;

    public StableInternetStatusProvider(IDeviceConnectivityProvider deviceConnectivityProvider, TimeProvider timeProvider)
        : this(deviceConnectivityProvider, timeProvider, RequiredStabilityDuration) {
    }

    public StableInternetStatusProvider(IDeviceConnectivityProvider deviceConnectivityProvider, TimeProvider timeProvider, TimeSpan stabilityDuration) {
        _deviceConnectivityProvider = deviceConnectivityProvider;
        _timeProvider = timeProvider;
        _stabilityDuration = stabilityDuration;

        // The handler takes the same lock, so a change raised right after subscribing waits until
        // the initial fields are set.
        lock (_stateLock) {
            _deviceConnectivityProvider.Changed += OnDeviceConnectivityChanged;
            var connectivity = _deviceConnectivityProvider.GetCurrent();
            _currentStatus = IsOnline(connectivity) ? NetworkStatus.Online : NetworkStatus.Disconnected;
            _onlineSinceTimestamp = _currentStatus is not NetworkStatus.Disconnected
                ? _timeProvider.GetTimestamp()
                : default(long?);
            _lastRecordedNetworkConnectionTypes = ToTransportSet(connectivity);
            // No notification is queued for the initial status; only the stability timer is
            // started.
            if (_currentStatus == NetworkStatus.Online)
                StartStabilityTimer();
        }
    }

    public event EventHandler<NetworkStatus>? StatusChanged;

    public NetworkStatus GetCurrentStatus() {
        lock (_stateLock) {
            return _currentStatus;
        }
    }

    public TimeSpan GetOnlineDuration() {
        lock (_stateLock) {
            // Zero whenever the status is Disconnected.
            return _onlineSinceTimestamp is {} timestamp
                ? _timeProvider.GetElapsedTime(timestamp)
                : TimeSpan.Zero;
        }
    }

    private static bool IsOnline(DeviceConnectivity connectivity) => connectivity.Reachability == NetworkReachability.InternetAccess;
    
    private static HashSet<NetworkConnectionType> ToTransportSet(DeviceConnectivity connectivity) {
        var transports = new HashSet<NetworkConnectionType>();
        foreach (var transport in connectivity.Transports) {
            transports.Add(transport);
        }

        return transports;
    }

    private void OnDeviceConnectivityChanged(object? sender, DeviceConnectivity connectivity) {
        var online = IsOnline(connectivity);
        var networkTransports = ToTransportSet(connectivity);
        lock (_stateLock) {
            if (_disposed) {
                return;
            }

            // Counts only lost transports: {Wifi} to {Wifi, Cellular} is no change, but {Wifi,
            // Cellular} to {Cellular} is, and it drops even StableOnline back to Online with a
            // fresh timestamp and timer.
            var transportsChanged = !_lastRecordedNetworkConnectionTypes.IsSubsetOf(networkTransports);
            _lastRecordedNetworkConnectionTypes = networkTransports;
            if (!online) {
                CancelStabilityTimer();
                _currentStatus = NetworkStatus.Disconnected;
                _onlineSinceTimestamp = default(long?);
            }
            else if (_currentStatus == NetworkStatus.Disconnected || transportsChanged) {
                _currentStatus = NetworkStatus.Online;
                _onlineSinceTimestamp = _timeProvider.GetTimestamp();
                StartStabilityTimer();
            }

            // A status is queued for every device report, so subscribers can receive the same
            // status repeatedly.
            _pendingNotifications.Enqueue(_currentStatus);
        }

        DeliverPendingNotifications();
    }

    private void StartStabilityTimer() {
        CancelStabilityTimer();
        // Captured after the cancel incremented the counter, so only this timer's callback
        // matches.
        var generation = _stabilityGeneration;
        _stabilityTimer = _timeProvider.CreateTimer(
            _ => OnStabilityReached(generation),
            null,
            _stabilityDuration,
            Timeout.InfiniteTimeSpan);
    }

    private void OnStabilityReached(long generation) {
        lock (_stateLock) {
            // Ignored after disposal, after a newer timer or cancel, or once the status has left
            // Online.
            if (_disposed
                || generation != _stabilityGeneration
                || _currentStatus != NetworkStatus.Online) {
                return;
            }

            _currentStatus = NetworkStatus.StableOnline;
            _pendingNotifications.Enqueue(_currentStatus);
        }

        DeliverPendingNotifications();
    }

    private void CancelStabilityTimer() {
        _stabilityGeneration++;
        _stabilityTimer?.Dispose();
        _stabilityTimer = null;
    }

    private void DeliverPendingNotifications() {
        lock (_stateLock) {
            // Another thread is already draining and will also dequeue the item this caller just
            // queued.
            if (_isNotifying) {
                return;
            }

            _isNotifying = true;
        }

        try {
            while (TryDequeueNotification(out var status)) {
                StatusChanged?.Invoke(this, status);
            }
        }
        catch {
            // Clearing the flag lets later reports deliver again; items still queued wait for the
            // next delivery.
            lock (_stateLock) {
                _isNotifying = false;
            }

            throw;
        }
    }

    private bool TryDequeueNotification(out NetworkStatus status) {
        lock (_stateLock) {
            if (_pendingNotifications.TryDequeue(out status)) {
                return true;
            }

            // Clearing the flag in the same lock as the empty check means an item queued
            // afterwards is delivered by its own caller.
            _isNotifying = false;
            status = default;
            return false;
        }
    }

    /// <summary>
    /// Repeated calls do nothing. A connectivity handler running concurrently sees _disposed and
    /// returns; unsubscribing happens outside the lock.
    /// </summary>
    public void Dispose() {
        lock (_stateLock) {
            if (_disposed) {
                return;
            }

            _disposed = true;
            CancelStabilityTimer();
            _pendingNotifications.Clear();
        }

        _deviceConnectivityProvider.Changed -= OnDeviceConnectivityChanged;
    }
}
