/*
 * Routes keyboard events from a JavaScript listener module to registered .NET listeners by weight.
 * Initialize imports the module once and passes it a reference to this service, through which it
 * calls OnKeyEventDown. Connect and Disconnect manage listeners under generated ids, and each
 * key-down goes from the highest weight down until a listener reports it handled.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Misc;

public class KeyEventService
{
    /// <summary>
    /// Listener weights: a dialog listens above the page beneath it (pages connect with 1).
    /// </summary>
    public enum Priority
    {
        Dialog = 2
    }

    private readonly IJSRuntime _js;

    private IMaybe<IJSObjectReference> _module = Actually.No<IJSObjectReference>();

    private readonly ConcurrentDictionary<Guid, Connection> _connections = new();

    public KeyEventService(IJSRuntime js)
    {
        _js = js;
    }
    
    public async ValueTask Initialize()
    {
        // This returns early once a module is held; if the import failed, the maybe stays empty
        // and a later call tries again.
        if (_module.IsSome())
        {
            return;
        }

        _module = await _js.ImportModule("./_content/Client.Web.Component.Shared/ShortcutKeyListener.js");
        
        if (_module.TryGetValue(out var module))
        {
            await module.InvokeAsync<IJSObjectReference>(
                "initialize",
                DotNetObjectReference.Create(this));
        }
    }

    /// <summary>
    /// Higher weights get key events first; the returned id is needed to disconnect.
    /// </summary>
    public Guid Connect(IKeyListener listener, int weight = 0)
    {
        var connection = new Connection(listener, weight);
        var connectionId = Guid.NewGuid();
        
        // Each call gets a fresh Guid, so a listener connected twice has two entries and can be
        // called twice for one event.
        _connections.TryAdd(connectionId, connection);
        return connectionId;
    }

    public void Disconnect(Guid connectionId)
    {
        _connections.TryRemove(connectionId, out _);
    }

    [JSInvokable]
    public async ValueTask OnKeyEventDown(KeyboardEventArgs args, int id = -1)
    {
        // Events with no key value are ignored before any listener sees them.
        if (string.IsNullOrEmpty(args.Key))
        {
            return;
        }

        // Listeners of equal weight have no defined order among themselves; the values are a
        // snapshot, so connecting or disconnecting during delivery does not disturb the loop.
        foreach (Connection con in _connections.Values.OrderByDescending(x => x.IndexKey))
        {
            bool isDone = await con.Listener.OnKeyDown(args, id);

            if (isDone)
            {
                break;
            }
        }
    }
}

public class Connection
{
    public Connection(IKeyListener listener, int indexKey)
    {
        IndexKey = indexKey;
        Listener = listener;
    }

    public int IndexKey { get; }
    public IKeyListener Listener { get;  }
}
