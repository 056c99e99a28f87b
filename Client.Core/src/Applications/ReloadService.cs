/*
 * Both reloads fetch through Load, which turns remote failures and unreadable bodies into an
 * OperationFailedException tagged with the operation kind, and then write the result into the
 * given state container. Packages are compared with the held ones before they are stored, and
 * listeners hear of it only when something differs. The listener list is swapped as a whole under
 * a lock, so notification walks a snapshot. Variables are fetched from the newest update time
 * already held.
 */
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using Client.Core.Contract;
using Client.Core.Failures;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Core.Storage;
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Applications;

/// <summary>
/// Loads the app packages (in the language the client shows) and the system variables changed since
/// the newest one held, from the server of the current session, into the client state; the
/// listeners hear of the apps that came, changed or went.
/// </summary>
public class ReloadService(IRemoteChannel remoteChannel, ICloudRequests cloudRequests, Func<string> getLanguageCode) : IReloadService
{
    /// <summary>
    /// Guards only the swap and the read of _listeners, not the notification itself.
    /// </summary>
    private readonly Lock _listenersLock = new();
    /// <summary>
    /// Each change builds a new list and never mutates the old one, so a reference read under the
    /// lock stays stable while listeners run.
    /// </summary>
    private IReadOnlyList<IAppChangesListener> _listeners = [];

    public async Task ReloadPackages(IClientStateContainer clientStateContainer, CancellationToken cancellationToken)
    {
        // The language code is read on every reload, so a language change takes effect on the next
        // one.
        var response = await Load(cloudRequests.ListAppPackages(getLanguageCode()), ClientCoreJsonContext.Default.ResponseContainerDtoAppPackageDto,
            OperationKind.ReloadPackages, cancellationToken);
        // A null body or null data becomes an empty list, and that empty list is still stored.
        var packages = (response?.Data ?? []).Select(package => package.ToApplication()).ToList();
        // Read before PutAppPackages below, so the comparison sees the packages held before this
        // reload.
        var changes = AppChangesCalculator.Calculate(clientStateContainer.GetState().AppPackages, packages);
        await clientStateContainer.PutAppPackages(packages);
        // The new packages are stored even when nothing changed; only the notification is skipped.
        if (changes.NewApps.Count + changes.UpdatedApps.Count + changes.RemovedApps.Count == 0)
            return;
        IReadOnlyList<IAppChangesListener> listeners;
        lock (_listenersLock)
            listeners = _listeners;
        // Listeners are awaited one at a time in subscription order; an exception from one skips
        // the rest and escapes the reload after the packages were stored.
        foreach (var listener in listeners)
            await listener.OnAppsChanged(changes);
    }

    public async Task ReloadVariables(IClientStateContainer clientStateContainer, CancellationToken cancellationToken)
    {
        var held = clientStateContainer.GetState().EnvironmentVariables.Values;
        // Asks only for variables newer than the newest held: held updates at 100 s and 250 s
        // after the epoch request since 250 s, and an empty store requests since the epoch, that
        // is everything.
        var since = held.Any() ? held.Max(variable => variable.LastUpdate) : DateTimeOffset.UnixEpoch;
        var variables = await Load(cloudRequests.GetVariables(since), ClientCoreJsonContext.Default.IReadOnlyCollectionVariableDto,
            OperationKind.LoadSystemVariables, cancellationToken);
        // Timestamps arrive as Unix seconds; a null body puts an empty set.
        await clientStateContainer.PutEnvironmentVariables((variables ?? []).Select(variable =>
            new SystemVariable(new SystemVariableId(variable.id), variable.name, variable.value, DateTimeOffset.FromUnixTimeSeconds(variable.timestamp))));
    }

    public void SubscribeToAppChanges(IAppChangesListener listener)
    {
        // Subscribing the same listener twice adds it twice, so it is notified twice.
        lock (_listenersLock)
            _listeners = [.. _listeners, listener];
    }

    public void UnsubscribeToAppChanges(IAppChangesListener listener)
    {
        // Compares by reference and removes every copy of the listener; an unknown listener leaves
        // the same entries in a new list.
        lock (_listenersLock)
            _listeners = [.. _listeners.Where(held => held != listener)];
    }

    private async Task<T?> Load<T>(RemoteEndpoint endpoint, JsonTypeInfo<T> typeInfo, OperationKind kind, CancellationToken cancellationToken)
    {
        try
        {
            using var response = await remoteChannel.Get(endpoint, cancellationToken);
            // A failed status and a response without content both become a failure built from the
            // response for this operation.
            if (!(response.IsSuccess && response.Content.TryGetValue(out var stream)))
                throw new OperationFailedException(response.ToOperationFailure(kind));
            // Deserialization runs inside the using, before the response and its stream are
            // disposed; a JSON null body yields null.
            return await JsonSerializer.DeserializeAsync(stream, typeInfo, cancellationToken);
        }
        catch (RemoteCallFailedException ex)
        {
            // A failed remote call is rethrown with its failure attached to this operation kind.
            throw new OperationFailedException(ex.For(kind));
        }
        catch (Exception ex) when (ex is JsonException or NotSupportedException or FormatException)
        {
            // Malformed or unconvertible bodies are reported as InvalidResponse with the
            // exception's details; other exception types pass through unchanged.
            throw new OperationFailedException(new OperationFailure(new OperationContext.Named(kind),
                new FailureReason.Known(KnownReasonKind.InvalidResponse), ex.ToFailureDetailsText()));
        }
    }
}
