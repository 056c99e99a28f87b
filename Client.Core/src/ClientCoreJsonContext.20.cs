/*
 * Holds the System.Text.Json serialization metadata for the client core's persisted state, API
 * DTOs, logs and storage entries, built at build time by the source generator that fills in this
 * partial class. The options attribute sets how every type in the context is read and written, and
 * each JsonSerializable attribute adds a root type whose whole object graph gets metadata. Callers
 * hand this context, or its typed properties, to JsonSerializer.
 */
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using Client.Core.Contract;
using Client.Core.Execution;
using Client.Core.Logging;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Glossary;
using Engine.Scripting2.Runtime.Lib.LocalStorage;
using ElbeRix.Flow.Engine.Model;

namespace Client.Core;

// Case-insensitive matching applies only when reading, so a JSON property's name may differ from
// the C# member in casing. Each converter applies to every property of its type, at any depth, in
// all listed roots. A type used as a root must have its own JsonSerializable attribute, or this
// context has no metadata for it.
[JsonSourceGenerationOptions(
    PropertyNameCaseInsensitive = true,
    Converters =
    [
        // glossary id types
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
    ])]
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
[JsonSerializable(typeof(Entry))]
[JsonSerializable(typeof(LanguageResponseDto))]
[JsonSerializable(typeof(AppContentKey))]
public partial class ClientCoreJsonContext : JsonSerializerContext;
