/*
 * Declares a compile-time System.Text.Json serializer context for this client's transfer objects,
 * logs, session and storage state, and identifier types. Each JsonSerializable attribute names a
 * root type whose serialization metadata the source generator emits into the partial class, along
 * with the types reachable through its members. Callers pass this context, or its generated type
 * info, to the serializer, so there is no reflection at runtime.
 */
using System.Text.Json.Serialization;
using Client.Core.Contract;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Glossary;

namespace Client.Core;

// These options apply to every type generated in this context. With case-insensitive names,
// reading maps both "appId" and "AppId" onto the same property. Each listed converter handles the
// type it targets wherever that type appears in a serialized graph, so those values use the
// converter's format rather than default object serialization.
[JsonSourceGenerationOptions(
    PropertyNameCaseInsensitive = true,
    Converters =
    [
        typeof(AppIdConverter),
        typeof(ApplicationPackageIdConverter),
        typeof(AppVersionConverter),
        typeof(DictionaryAppVersionReferenceKeyJsonConverter),
        typeof(AuthenticationConfigurationIdConverter),
        typeof(ConnectorExecutionIdConverter),
        typeof(ConnectorIdConverter),
        typeof(ConnectorTaskIdConverter),
        typeof(DiagnosticSessionIdConverter),
        typeof(EdgeUrlConverter),
        typeof(EnvironmentIdConverter),
        typeof(ExecutionIdConverter),
        typeof(InboxIdConverter),
        typeof(InboxTaskIdConverter),
        typeof(ModuleIdConverter),
        typeof(ModuleVersionConverter),
        typeof(NavAppElementIdConverter),
        typeof(OrganizationIdConverter),
        typeof(QueuedExecutionIdConverter),
        typeof(StepIdConverter),
        typeof(StepInstanceIdConverter),
        typeof(SystemVariableIdConverter),
        typeof(TreasureIdConverter),
        typeof(UserIdConverter),
        typeof(PreloadResourceIdConverter),
        typeof(LibraryItemIdConverter),
        typeof(LibraryItemVersionConverter)
    ]
)]
// environment
[JsonSerializable(typeof(EnvironmentClientResponse))]

[JsonSerializable(typeof(ErrorsContainerDto))]
[JsonSerializable(typeof(NavAppDto))]
[JsonSerializable(typeof(ResponseContainerDto<AppPackageDto>))]
[JsonSerializable(typeof(IReadOnlyCollection<VariableDto>))]
[JsonSerializable(typeof(BlobDto))]
[JsonSerializable(typeof(DiagnosticSessionDto))]
[JsonSerializable(typeof(HttpLog))]
[JsonSerializable(typeof(TraceLogs))]
[JsonSerializable(typeof(Client.Core.Logging.ScriptHttpTraceLog))]
[JsonSerializable(typeof(Client.Core.Logging.ScriptLog))]
[JsonSerializable(typeof(Client.Core.Execution.JobStates))]
[JsonSerializable(typeof(Engine.Scripting2.Runtime.Lib.LocalStorage.Entry))]
[JsonSerializable(typeof(ModuleDto))]
[JsonSerializable(typeof(SessionState))]
[JsonSerializable(typeof(QueuedExecutionGroupEntity))]
[JsonSerializable(typeof(RemoteCachedState))]
[JsonSerializable(typeof(ClientState))]
[JsonSerializable(typeof(UserDto))]
[JsonSerializable(typeof(LanguageResponseDto))]
[JsonSerializable(typeof(PreloadResourceId))]
[JsonSerializable(typeof(AppContentKey))]
public partial class ClientCoreJsonContext : JsonSerializerContext;
