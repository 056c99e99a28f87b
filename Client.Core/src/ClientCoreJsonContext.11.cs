/*
 * Declares a System.Text.Json source-generated serializer context for the client's state, DTO, log
 * and entity types. The JsonSerializable attributes make the generator emit type metadata into
 * this partial class, and the options attribute sets the reading rules and converters that this
 * metadata uses. Code serializes through this context, for example via its generated Default
 * instance, so it does not rely on runtime reflection.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Client.Core.Contract;
using Client.Core.Storage;
using Client.Glossary;
using Engine.Scripting2.Runtime.Lib.LocalStorage;
using Telemetry;

namespace Client.Core;

// Each listed type gets generated metadata, and so do the types reachable through its properties.
// Because PropertyNameCaseInsensitive is on, reading matches JSON names regardless of case, so
// "userId" and "UserId" bind to the same property. The converters are built into the generated
// options, so any property of a matching identifier or version type, at any nesting depth, is read
// and written through its converter rather than as a plain object.
[JsonSerializable(typeof(ClientState))]
[JsonSerializable(typeof(Client.Core.Execution.JobStates))]
[JsonSerializable(typeof(RemoteCachedState))]
[JsonSerializable(typeof(UserDto))]
[JsonSerializable(typeof(EnvironmentClientResponse))]
[JsonSerializable(typeof(BlobDto))]
[JsonSerializable(typeof(ResponseContainerDto<AppPackageDto>))]
[JsonSerializable(typeof(NavAppDto))]
[JsonSerializable(typeof(IReadOnlyCollection<VariableDto>))]
[JsonSerializable(typeof(ErrorsContainerDto))]
[JsonSerializable(typeof(Client.Core.Session.SessionState))]
[JsonSerializable(typeof(ModuleDto))]
[JsonSerializable(typeof(DiagnosticSessionDto))]
[JsonSerializable(typeof(Logging.ScriptLog))]
[JsonSerializable(typeof(Logging.ScriptHttpTraceLog))]
[JsonSerializable(typeof(TraceLogs))]
[JsonSerializable(typeof(HttpLog))]
[JsonSerializable(typeof(PreloadResourceId))]
[JsonSerializable(typeof(QueuedExecutionGroupEntity))]
[JsonSerializable(typeof(Entry))]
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
        typeof(LibraryItemVersionConverter)
    ])]
public partial class ClientCoreJsonContext : JsonSerializerContext;
