/*
 * Supplies compile-time JSON metadata through System.Text.Json source generation: the source
 * generator fills in this partial class for each type named in a JsonSerializable attribute and
 * for the types reachable from those types' members. The options attribute sets rules that apply
 * to every type the context handles. Callers pass this context or its type info to the serializer,
 * and a type outside that set has no metadata here.
 */
using Client.Core.Contract;
using Client.Core.Execution;
using Client.Core.Logging;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Glossary;
using Engine.Scripting2.Runtime.Lib;
using System.Text.Json.Serialization;

namespace Client.Core;

// Reading binds JSON property names regardless of letter case, so "appId" and "AppId" fill the
// same property. The listed converters join the generated options, so every property of these id
// and version types is read and written through them.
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
   typeof(LibraryItemVersionConverter),

])]
[JsonSerializable(typeof(ScriptHttpTraceLog))]
[JsonSerializable(typeof(TraceLogs))]
[JsonSerializable(typeof(ResponseContainerDto<AppPackageDto>))]
[JsonSerializable(typeof(BlobDto))]
[JsonSerializable(typeof(NavAppDto))]
[JsonSerializable(typeof(QueuedExecutionGroupEntity))]
[JsonSerializable(typeof(JobStates))]
[JsonSerializable(typeof(PreloadResourceId))]
[JsonSerializable(typeof(HttpLog))]
[JsonSerializable(typeof(ModuleDto))]
[JsonSerializable(typeof(UserDto))]
[JsonSerializable(typeof(EnvironmentClientResponse))]
[JsonSerializable(typeof(ScriptLog))]
[JsonSerializable(typeof(DiagnosticSessionDto))]
[JsonSerializable(typeof(SessionState))]
[JsonSerializable(typeof(LocalStorage.Entry))]
[JsonSerializable(typeof(ErrorsContainerDto))]
[JsonSerializable(typeof(IReadOnlyCollection<VariableDto>))]
[JsonSerializable(typeof(LanguageResponseDto))]
[JsonSerializable(typeof(RemoteCachedState))]
[JsonSerializable(typeof(ClientState))]
[JsonSerializable(typeof(AppContentKey))]

public partial class ClientCoreJsonContext : JsonSerializerContext
{
}
