using Client.Core.Execution;
using Client.Core.Logging;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Core.Contract;
using Client.Glossary;
using Engine.Scripting2.Runtime.Lib;
using System.Collections.Generic;
using System.Text.Json.Serialization;
#pragma warning disable CA2252

namespace Client.Core;

// Each attribute registers one root type; types reachable through its properties get metadata too.
// Generic types are registered as closed forms, so another element type, such as a different
// collection of VariableDto-like items, needs its own entry. The converters apply to every type in
// this context, and case-insensitive matching only affects deserialization.
[JsonSerializable(typeof(ClientState))]
[JsonSerializable(typeof(JobStates))]
[JsonSerializable(typeof(RemoteCachedState))]
[JsonSerializable(typeof(UserDto))]
[JsonSerializable(typeof(EnvironmentClientResponse))]
[JsonSerializable(typeof(BlobDto))]
[JsonSerializable(typeof(ResponseContainerDto<AppPackageDto>))]
[JsonSerializable(typeof(NavAppDto))]
[JsonSerializable(typeof(IReadOnlyCollection<VariableDto>))]
[JsonSerializable(typeof(ErrorsContainerDto))]
[JsonSerializable(typeof(SessionState))]
[JsonSerializable(typeof(ModuleDto))]
[JsonSerializable(typeof(DiagnosticSessionDto))]
[JsonSerializable(typeof(ScriptLog))]
[JsonSerializable(typeof(ScriptHttpTraceLog))]
[JsonSerializable(typeof(TraceLogs))]
[JsonSerializable(typeof(HttpLog))]
[JsonSerializable(typeof(PreloadResourceId))]
[JsonSerializable(typeof(QueuedExecutionGroupEntity))]
[JsonSerializable(typeof(LocalStorage.Entry))]
[JsonSerializable(typeof(LanguageResponseDto))]
[JsonSerializable(typeof(AppContentKey))]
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
        typeof(LibraryItemVersionConverter),
    ]
)]
public partial class ClientCoreJsonContext : JsonSerializerContext;
