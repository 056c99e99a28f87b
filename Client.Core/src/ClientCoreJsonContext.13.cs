/*
 * Declares a System.Text.Json source-generation context, so the serialization metadata for the
 * listed client types is produced at compile time rather than found by reflection at run time. The
 * attributes name the root types, and the options apply to all of them. Property names are matched
 * without regard to case when reading, and every registered converter is used wherever its target
 * type appears.
 */
using Client.Core.Contract;
using Client.Core.Execution;
using Client.Core.Logging;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Glossary;
using Engine.Scripting2.Runtime.Lib.LocalStorage;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Client.Core;

// The generator emits metadata for each type listed here and for the types reachable through their
// properties. A root type that is not listed and not reachable has no metadata in this context, so
// a new type to be serialized needs its own attribute line. The converters in the options below
// apply to matching properties in every listed type, so converter order and coverage affect all of
// these payloads at once.
[JsonSerializable(typeof(ClientState))]
[JsonSerializable(typeof(ErrorsContainerDto))]
[JsonSerializable(typeof(UserDto))]
[JsonSerializable(typeof(ModuleDto))]
[JsonSerializable(typeof(EnvironmentClientResponse))]
[JsonSerializable(typeof(BlobDto))]
[JsonSerializable(typeof(QueuedExecutionGroupEntity))]
[JsonSerializable(typeof(ResponseContainerDto<AppPackageDto>))]
[JsonSerializable(typeof(NavAppDto))]
[JsonSerializable(typeof(IReadOnlyCollection<VariableDto>))]
[JsonSerializable(typeof(AppContentKey))]
[JsonSerializable(typeof(JobStates))]
[JsonSerializable(typeof(RemoteCachedState))]
[JsonSerializable(typeof(LanguageResponseDto))]
[JsonSerializable(typeof(SessionState))]
[JsonSerializable(typeof(PreloadResourceId))]
[JsonSerializable(typeof(DiagnosticSessionDto))]
[JsonSerializable(typeof(ScriptLog))]
[JsonSerializable(typeof(ScriptHttpTraceLog))]
[JsonSerializable(typeof(TraceLogs))]
[JsonSerializable(typeof(HttpLog))]
[JsonSerializable(typeof(Entry))]
[JsonSourceGenerationOptions(
    PropertyNameCaseInsensitive = true,
    Converters = [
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
public partial class ClientCoreJsonContext;
