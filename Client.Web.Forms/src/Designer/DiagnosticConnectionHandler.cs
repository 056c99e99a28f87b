/*
 * Duplex WCF link between this client and a designer: IDiagnosticServer carries what the client
 * sends, and IDiagnosticClientCallback carries what the designer calls back.
 * DiagnosticConnectionHandler opens the channel in Connect and forwards each outgoing notice
 * through the proxy. On a send failure or a channel fault it drops the proxy, so later sends are
 * skipped until Connect opens a new channel. Incoming callbacks go to an optional starter,
 * breakpoint receiver and stop listener that other code sets and removes. Two flags keep
 * RequestStartingParameters and SessionStarted from being sent twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Framework.Util;
using Client.Glossary;

namespace Client.Web.Forms.Designer;

/// <summary>
/// A required session lets the designer reach this client through the callback contract, and
/// one-way operations mean the client never waits for a reply.
/// </summary>
[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IDiagnosticClientCallback))]
public interface IDiagnosticServer
{
    [OperationContract(IsOneWay = true)]
    void SessionClosed();
    [OperationContract(IsOneWay = true)]
    void RequestStartingParameters();
    [OperationContract(IsOneWay = true)]
    void SessionStarted();
    [OperationContract(IsOneWay = true)]
    void SessionAuthMismatch(string message);
}

/// <summary>
/// Calls the designer makes into the client over the same session, each one-way.
/// </summary>
[ServiceContract]
public interface IDiagnosticClientCallback
{
    [OperationContract(IsOneWay = true)]
    void StartApp(Guid orgId, Guid appId, Guid appVersion);
    [OperationContract(IsOneWay = true)]
    void StartComponent(Guid orgId, Guid appId, Guid appVersion, Guid packageId, Dictionary<Guid, Guid> componentVersion);
    [OperationContract(IsOneWay = true)]
    void SetBreakpoints(List<Guid> breakpoints);
    [OperationContract(IsOneWay = true)]
    void StopSession();
}


public class DiagnosticConnectionHandler : IDiagnosticClientCallback, IDiagnosticConnectionHandler
{
    private IDiagnosticServer _pipeProxy;
    /// <summary>
    /// True once starting parameters were requested; a successful Connect resets it.
    /// </summary>
    private bool _hasBeenStarted;
    /// <summary>
    /// True once SessionStarted was handled; RequestStartingParameters clears it so the next start
    /// is announced again.
    /// </summary>
    private bool _sessionHasBeenStarted;

    /// <summary>
    /// Opens the duplex session to the designer at the given address, with this handler taking the
    /// designer's callbacks. The same address with a live proxy keeps the open session; another
    /// address replaces it. A failed open leaves no proxy, so later sends are skipped.
    /// </summary>
    public void Connect(string? address)
    {
        if (string.IsNullOrEmpty(address)) return;
        // Example: calling Connect("A") twice keeps the first channel. If a fault then nulls the
        // proxy, Connect("A") opens a new one.
        if (_pipeProxy != null && _pipeAddress.TryGetValue(out var current) && current == address) return;

        (_pipeProxy as ICommunicationObject)?.Abort();
        _pipeProxy = null;
        _pipeAddress = address.ToSome();
        try
        {
            // The served WCF client packages have no named-pipe binding; the duplex session runs
            // over their TCP binding.
            var proxy = new DuplexChannelFactory<IDiagnosticServer>(new InstanceContext(this), new NetTcpBinding(),
                new EndpointAddress(address)).CreateChannel();
            var channel = (ICommunicationObject) proxy;
            // A later fault drops the proxy through PipeProxyFaulted.
            channel.Faulted += PipeProxyFaulted;
            channel.Open();
            _pipeProxy = proxy;
            // A new designer session asks for its starting parameters again.
            _hasBeenStarted = false;
        }
        catch (Exception)
        {
            _pipeProxy = null;
        }
    }

    public void RequestStartingParameters()
    {
        // With no proxy, the ?. call skips the send but the request is still marked as made, so it
        // is not sent again until Connect opens a new channel.
        if (_hasBeenStarted) return;
        try
        {
            _pipeProxy?.RequestStartingParameters();
            _hasBeenStarted = true;
        }
        catch (Exception)
        {
            _pipeProxy = null;
        }

        // Reached after a send, with or without a proxy, but not after the early return.
        _sessionHasBeenStarted = false;
    }

    public void SessionStarted()
    {
        if (_sessionHasBeenStarted) return;
        try
        {
            _pipeProxy?.SessionStarted();
        }
        catch
        {
            _pipeProxy = null;
        }

        _sessionHasBeenStarted = true;
    }

    public void StartApp(Guid orgId, Guid appId, Guid appVersion)
    {
        _starter.IfSome(listener =>
            listener.StartAppOrInbox((OrganizationId) orgId, (AppId) appId, (AppVersion) appVersion));
    }

    public void StartComponent(Guid orgId, Guid appId, Guid appVersion, Guid packageId,
        Dictionary<Guid, Guid> componentVersion)
    {
        // Keys and values are converted to the typed ids that the starter takes.
        var versions = componentVersion.ToDictionary(x => (AppId) x.Key, x => (AppVersion) x.Value);
        _starter.IfSome(listener =>
            listener.StartAppWithParameters((OrganizationId) orgId, (AppId) appId, (AppVersion) appVersion,
                (ApplicationPackageId) packageId, versions));
    }

    public void SetBreakpoints(List<Guid> breakpoints)
    {
        _breakPointReceiver.IfSome(r => r.ReceiveNewBreakpoints(breakpoints));
    }

    public void StopSession()
    {
        // Hands the receiver an empty breakpoint list before the stop listener is told.
        SetBreakpoints([]);
        _stopListener.IfSome(x => x.SessionStopped());
    }
    
    private void PipeProxyFaulted(object? sender, EventArgs e)
    {
        // Later sends see null and are skipped; _pipeAddress is kept, so Connect to the same
        // address opens a new channel.
        _pipeProxy = null;
    }

    public void SessionClosed()
    {
        SetBreakpoints([]);
        try
        {
            _pipeProxy?.SessionClosed();
        }
        catch (Exception)
        {
            _pipeProxy = null;
        }
    }

    public void AuthenticationMismatch(string message)
    {
        try
        {
            _pipeProxy?.SessionAuthMismatch(message);
        }
        catch (Exception)
        {
            _pipeProxy = null;
        }
    }

    public void SetStopper(IDiagnosticConnectionStopListener listener)
    {
        _stopListener = listener.ToSome();
    }

    public void RemoveStopper(IDiagnosticConnectionStopListener listener)
    {
        // Clears the listener only when the given one is the one held, so removing a stale
        // listener after a new one was set leaves the new one in place.
        _stopListener = _stopListener.Bind(x => x == listener ? (IMaybe<IDiagnosticConnectionStopListener>) new None<IDiagnosticConnectionStopListener>() : x.ToSome());
    }

    public void SetBreakpointReceiver(IDiagnosticBreakpointReceiver receiver)
    {
        _breakPointReceiver = receiver.ToSome();
    }

    public void RemoveReceiver(IDiagnosticBreakpointReceiver receiver)
    {
        // Same rule as RemoveStopper: only the receiver currently held is cleared.
        _breakPointReceiver = _breakPointReceiver.Bind(x => (IMaybe<IDiagnosticBreakpointReceiver>) (x == receiver ? new None<IDiagnosticBreakpointReceiver>() : x.ToSome()));
    }

    public void SetStarter(IDiagnosticConnectionStarter starter)
    {
        _starter = starter.ToSome();
    }

    public void RemoveStarter(IDiagnosticConnectionStarter starter)
    {
        // Same rule as RemoveStopper: only the starter currently held is cleared.
        _starter = _starter.Bind(x => (IMaybe<IDiagnosticConnectionStarter>) (x == starter ? new None<IDiagnosticConnectionStarter>() : x.ToSome()));
    }

    /// <summary>
    /// Address of the current or last attempted channel, compared in Connect.
    /// </summary>
    private IMaybe<string> _pipeAddress = Actually.No<string>();
    private IMaybe<IDiagnosticConnectionStarter> _starter = Actually.No<IDiagnosticConnectionStarter>();
    private IMaybe<IDiagnosticConnectionStopListener> _stopListener = Actually.No<IDiagnosticConnectionStopListener>();
    private IMaybe<IDiagnosticBreakpointReceiver> _breakPointReceiver = new None<IDiagnosticBreakpointReceiver>();
}
