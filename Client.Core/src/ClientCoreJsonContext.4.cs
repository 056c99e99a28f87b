/*
 * Declares a System.Text.Json source-generated serializer context, so the listed client-state,
 * session, log and data-transfer types are serialized from metadata built at compile time rather
 * than found by reflection at runtime. The class is partial and empty because the source generator
 * fills in its body, and the options apply to every type it covers.
 */
namespace Client.Core;

using Client.Core.Contract;
using Client.Core.Execution;
using Client.Core.Logging;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Glossary;
using Engine.Scripting2.Runtime.Lib;
using System.Collections.Generic;
using System.Text.Json.Serialization;

// Only the types listed here, and the types reachable through their members, get generated
// metadata, so serializing any other root type through this context fails at runtime. Closed
// generics and collections, such as ResponseContainerDto<AppPackageDto> and
// IReadOnlyCollection<VariableDto>, are listed as separate entries so they can be read or written
// at the top level. Property names match case-insensitively on read, and the converters handle the
// identifier and version types wherever they appear.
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
public partial class ClientCoreJsonContext : JsonSerializerContext;
