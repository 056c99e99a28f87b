using Client.Glossary;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Engine.Context;

/// <summary>
/// Runs a connector task of a machine step with its arguments and gives back its results by name.
/// </summary>
public interface IConnectorTaskExecutor
{
    Task<IReadOnlyDictionary<string, Value>> ExecuteAsync(IExecutionContext executionContext, AppId appId, AppVersion appVersion, IMaybe<ConnectorId> connectorId,
        IReadOnlyList<ModuleId> moduleRefs, ConnectorTaskId connectorTaskId, bool shouldTrace, IReadOnlyDictionary<string, Value> arguments, CancellationToken cancellationToken);
}
