/*
 * Declares the System.Text.Json serialization context for the client core's state, DTO, log and
 * storage types, so they are serialized from metadata built ahead of time rather than by runtime
 * reflection. The source generator supplies the body of the empty partial class from the type list
 * and options in its attributes. Every listed type shares one set of options: property names match
 * regardless of case when reading, and the listed converters handle the identifier and version
 * types wherever they occur.
 */
using Client.Core.Contract;

using Client.Core.Execution;
using Client.Core.Logging;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Glossary;

using Engine.Scripting2.Runtime.Lib.LocalStorage;

using System.Collections.Frozen;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Client.Core;

// A type gets metadata here only if it is listed or reachable from a listed type, so a new root
// type needs its own attribute. Generic types are covered only as the exact closed forms named,
// such as ResponseContainerDto of AppPackageDto.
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
[JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true, Converters = [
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
        ])]
public partial class ClientCoreJsonContext
    : JsonSerializerContext
{
}
