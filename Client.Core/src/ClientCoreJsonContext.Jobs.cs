/*
 * Declares a System.Text.Json source-generated serializer context for client state, session,
 * logging, storage and DTO types. At build time the generator fills in the empty partial class
 * with serialization metadata for each listed type and for the types reachable through their
 * members, so callers can serialize them through this context's options or type info. A type that
 * is neither listed nor reachable from a listed type gets no metadata from this context.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

using Client.Core.Contract;
using Client.Core.Execution;
using Client.Core.Logging;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Glossary;

namespace Client.Core;

using Engine.Scripting2.Runtime.Lib.LocalStorage;

// Each closed generic type needs its own entry. For example, ResponseContainerDto of AppPackageDto
// does not cover other type arguments. IReadOnlyCollection of VariableDto applies when that
// interface is the declared type. The options below make property-name matching case-insensitive
// when reading. They also register every listed converter for any type it handles across all these
// types.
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
    ])]
public partial class ClientCoreJsonContext : JsonSerializerContext
{
}
