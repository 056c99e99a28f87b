/*
 * Declares the System.Text.Json source-generated serializer context for the client's saved state,
 * storage entities, script logs and server contract DTOs. Serializing or deserializing through it
 * uses metadata generated at compile time instead of runtime reflection. Each root type listed in
 * a JsonSerializable attribute gets its own generated type info, as do the types reachable from
 * it. A type that is neither listed nor reachable has no metadata here and cannot be handled
 * through this context.
 */
using Client.Core.Session;
using Client.Glossary;
using System.Text.Json.Serialization;

namespace Client.Core;

// PropertyNameCaseInsensitive lets deserialization match JSON property names regardless of casing.
// The converters apply across every type in the context, so each identifier and version value is
// written in the shape its converter defines.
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
	typeof(Client.Glossary.LibraryItemIdConverter),
	typeof(Client.Glossary.LibraryItemVersionConverter),
])]
[JsonSerializable(typeof(ClientState))]
[JsonSerializable(typeof(Execution.JobStates))]
[JsonSerializable(typeof(Storage.RemoteCachedState))]
[JsonSerializable(typeof(Contract.UserDto))]
[JsonSerializable(typeof(Contract.EnvironmentClientResponse))]
[JsonSerializable(typeof(Contract.BlobDto))]
[JsonSerializable(typeof(Contract.ResponseContainerDto<Contract.AppPackageDto>))]
[JsonSerializable(typeof(Contract.NavAppDto))]
[JsonSerializable(typeof(IReadOnlyCollection<Contract.VariableDto>))]
[JsonSerializable(typeof(Contract.ErrorsContainerDto))]
[JsonSerializable(typeof(SessionState))]
[JsonSerializable(typeof(Contract.ModuleDto))]
[JsonSerializable(typeof(Contract.DiagnosticSessionDto))]
[JsonSerializable(typeof(Logging.ScriptLog))]
[JsonSerializable(typeof(Logging.ScriptHttpTraceLog))]
[JsonSerializable(typeof(Contract.TraceLogs))]
[JsonSerializable(typeof(Contract.HttpLog))]
[JsonSerializable(typeof(Glossary.PreloadResourceId))]
[JsonSerializable(typeof(Storage.QueuedExecutionGroupEntity))]
[JsonSerializable(typeof(Engine.Scripting2.Runtime.Lib.LocalStorage.Entry))]
[JsonSerializable(typeof(Contract.LanguageResponseDto))]
[JsonSerializable(typeof(Glossary.AppContentKey))]
public partial class ClientCoreJsonContext : JsonSerializerContext
{
}
