/*
 * Exposes read-only device and session facts to flow scripts. Provide maps a qualified function
 * name such as "Network.getStatus" to a delegate that ignores its arguments and call context and
 * returns a script Value built through ValueFactory. Each delegate queries its provider when it is
 * called, so results reflect the state at call time rather than at Provide time. Session-derived
 * values go through the client state container factory, and unmapped names or unexpected enum
 * values throw.
 */
using Client.Core.Login;
using Client.Core.Network;
using Client.Core.Session;
using Engine.Scripting2.Runtime;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValueFactory = Engine.Scripting2.Runtime.ValueFactory;

namespace Client.Core.Execution;

public class DeviceSessionInfoModuleProvider : IDeviceSessionInfoModuleProvider
{
    /// <summary>
    /// Returned by both User.getName and User.getEmail when the session state or the requested
    /// token value is missing, so the email function can also yield this text.
    /// </summary>
    private const string UnknownUser = "Unknown";
    /// <summary>
    /// Read once per process from the assembly that defines Maybe, and falls back to "-" when that
    /// assembly carries no version.
    /// </summary>
    private static readonly string FlowScriptVersion = typeof(Engine.Scripting2.Maybe).Assembly.GetName().Version?.ToString() ?? "-";

    /// <summary>
    /// Invoked on every lookup instead of caching the container, so each script call sees whatever
    /// container is current; an empty result makes GetClientStateContainer throw.
    /// </summary>
    private readonly Func<IMaybe<IClientStateContainer>> _getClientStateContainer;
    private readonly IClientContext _clientContext;
    private readonly IInternetStatusProvider _internetStatusProvider;
    private readonly IOnlineDurationProvider _onlineDurationProvider;
    private readonly IDeviceConnectivityProvider _deviceConnectivityProvider;
    private readonly IThemeInfoProvider _themeInfoProvider;
    private readonly IQueuedExecutionStorageManager _queuedExecutionStorageManager;
    private readonly IQueuedExecutionSyncState _queuedExecutionSyncState;
    /// <summary>
    /// Returned verbatim by Client.getVersion.
    /// </summary>
    private readonly string _clientVersion;

    public DeviceSessionInfoModuleProvider(
        Func<IMaybe<IClientStateContainer>> getClientStateContainer,
        IClientContext clientContext,
        IInternetStatusProvider internetStatusProvider,
        IOnlineDurationProvider onlineDurationProvider,
        IDeviceConnectivityProvider deviceConnectivityProvider,
        IThemeInfoProvider themeInfoProvider,
        IQueuedExecutionStorageManager queuedExecutionStorageManager,
        IQueuedExecutionSyncState queuedExecutionSyncState,
        string clientVersion)
    {
        _getClientStateContainer = getClientStateContainer;
        _clientContext = clientContext;
        _internetStatusProvider = internetStatusProvider;
        _onlineDurationProvider = onlineDurationProvider;
        _deviceConnectivityProvider = deviceConnectivityProvider;
        _themeInfoProvider = themeInfoProvider;
        _queuedExecutionStorageManager = queuedExecutionStorageManager;
        _queuedExecutionSyncState = queuedExecutionSyncState;
        _clientVersion = clientVersion;
    }

    /// <summary>
    /// Resolves the delegate once per name, and the returned functions ignore any script arguments.
    /// Synchronous lookups wrap their result in a completed ValueTask, while the theme and
    /// work-item counts await their providers.
    /// </summary>
    public Func<IReadOnlyList<Value>, IFunctionCallContext, ValueTask<Value>> Provide(string name)
    {
        // Network.getOnlineDuration casts TotalSeconds to int, which truncates toward zero, so
        // 90.7 seconds is reported as 90. A name not listed here throws InvalidOperationException
        // when the delegate is resolved, not when it is called.
        return name switch
        {
            "Network.getStatus" => (_, _) => new ValueTask<Value>(ValueFactory.Instance.Text(GetNetworkStatus())),
            "Network.getConnectionType" => (_, _) => new ValueTask<Value>(ValueFactory.Instance.Text(GetConnectionType())),
            "Network.getOnlineDuration" => (_, _) => new ValueTask<Value>(ValueFactory.Instance.Number((int) _onlineDurationProvider.GetOnlineDuration().TotalSeconds)),
            "Environment.getName" => (_, _) => new ValueTask<Value>(ValueFactory.Instance.Text(CommonVariablesFactory.GetEnvName(GetClientStateContainer()))),
            "Environment.getType" => (_, _) => new ValueTask<Value>(ValueFactory.Instance.Text(CommonVariablesFactory.GetEnvType(GetClientStateContainer()))),
            "Environment.getKind" => (_, _) => new ValueTask<Value>(ValueFactory.Instance.Text(GetEnvironmentKind())),
            "User.getName" => (_, _) => new ValueTask<Value>(ValueFactory.Instance.Text(GetSessionState()
                .Bind(static s => s.TokenState.GetNameOfUser())
                .Otherwise(UnknownUser))),
            "User.getEmail" => (_, _) => new ValueTask<Value>(ValueFactory.Instance.Text(GetSessionState()
                .Bind(static s => s.TokenState.GetEmailOfUser())
                .Otherwise(UnknownUser))),
            "Settings.getTheme" => async (_, _) => ValueFactory.Instance.Text(ToThemeName(await _themeInfoProvider.GetTheme())),
            "Settings.getLanguageCode" => (_, _) => new ValueTask<Value>(ValueFactory.Instance.Text(_clientContext.LanguageCode)),
            "Client.getType" => (_, _) => new ValueTask<Value>(ValueFactory.Instance.Text(_clientContext.ClientType.ToName())),
            "Client.getVersion" => (_, _) => new ValueTask<Value>(ValueFactory.Instance.Text(_clientVersion)),
            "Client.getFlowScriptVersion" => static (_, _) => new ValueTask<Value>(ValueFactory.Instance.Text(FlowScriptVersion)),
            "WorkItems.getPendingCount" => async (_, _) => ValueFactory.Instance.Number(await CountQueuedExecutions(QueuedExecutionStatus.Pending)),
            "WorkItems.getErrorCount" => async (_, _) => ValueFactory.Instance.Number(await CountQueuedExecutions(QueuedExecutionStatus.Error)),
            "WorkItems.isSyncing" => (_, _) => new ValueTask<Value>(ValueFactory.Instance.Boolean(_queuedExecutionSyncState.IsSyncing)),
            _ => throw new InvalidOperationException($"Unable to provide function '{name}'"),
        };
    }

    /// <summary>
    /// Walks every stored queued-execution group and sums the entries that match status. For
    /// example, groups holding two and one pending entries give 3, and no groups give 0. The whole
    /// store is enumerated on each call.
    /// </summary>
    private async ValueTask<int> CountQueuedExecutions(QueuedExecutionStatus status)
    {
        int count = 0;
        await foreach (var group in _queuedExecutionStorageManager.GetAllQueuedExecutionGroups())
        {
            count += group.QueuedExecutions.Count(x => x.Status == status);
        }

        return count;
    }

    /// <summary>
    /// Only Light and Dark are mapped; any other ClientTheme value throws instead of returning a
    /// default name.
    /// </summary>
    private static string ToThemeName(ClientTheme theme) =>
        theme switch
        {
            ClientTheme.Light => "light",
            ClientTheme.Dark => "dark",
            _ => throw new ProgrammerSanityException($"Unknown theme '{theme}'"),
        };

    /// <summary>
    /// Online and StableOnline are both reported as "online" so scripts only ever see two values.
    /// </summary>
    private string GetNetworkStatus() =>
        _internetStatusProvider.GetCurrentStatus() switch
        {
            NetworkStatus.Disconnected => "offline",
            NetworkStatus.Online or NetworkStatus.StableOnline => "online",
            var status => throw new ProgrammerSanityException($"Unknown network status '{status}'"),
        };

    /// <summary>
    /// Maps the device connectivity snapshot to one label by checking types in a fixed priority, so
    /// a device reporting both WiFi and Cellular yields "wifi".
    /// </summary>
    private string GetConnectionType()
    {
        var (reachability, connectionTypes) = _deviceConnectivityProvider.GetCurrent();

        // No reachability wins over any listed types, and an empty type list also counts as
        // disconnected.
        if (reachability == NetworkReachability.None || connectionTypes.Count == 0)
        {
            return "none";
        }

        if (connectionTypes.Contains(NetworkConnectionType.Ethernet))
        {
            return "ethernet";
        }

        if (connectionTypes.Contains(NetworkConnectionType.WiFi))
        {
            return "wifi";
        }

        if (connectionTypes.Contains(NetworkConnectionType.Cellular))
        {
            return "cellular";
        }

        if (connectionTypes.Contains(NetworkConnectionType.Bluetooth))
        {
            return "bluetooth";
        }

        // Reached when the list holds only types outside the four checked above.
        return "unknown";
    }

    /// <summary>
    /// A session whose customer environment has an EdgeUrl is reported as "edge", otherwise
    /// "cloud". With no session state this throws rather than guessing.
    /// </summary>
    private string GetEnvironmentKind() =>
        GetSessionState()
            .Select(static s => s.CustomerEnvironment.EdgeUrl != null ? "edge" : "cloud")
            .Otherwise(static () => throw new ProgrammerSanityException("Unable to fetch environment kind"));

    /// <summary>
    /// Empty when the container holds no session state, which the User functions turn into
    /// UnknownUser.
    /// </summary>
    private IMaybe<SessionState> GetSessionState() => GetClientStateContainer()
        .GetSessionStateContainer()
        .GetState();

    /// <summary>
    /// Throws when the factory yields nothing, so every Environment and User function needs the
    /// container to exist.
    /// </summary>
    private IClientStateContainer GetClientStateContainer() => _getClientStateContainer()
        .Otherwise(static () => throw new ProgrammerSanityException("Client state container is not available"));
}
