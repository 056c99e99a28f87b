/*
 * Declares a System.Text.Json source-generated serializer context. At compile time the generator
 * writes metadata into this partial class, so the listed state, session, logging and DTO types can
 * be serialized and read back without runtime reflection. Callers hand the context, or its
 * generated type-info properties, to JsonSerializer, and the options below then apply to every
 * type handled through it.
 */
using Client.Core.Authentication;
using Client.Core.Contract;
using Client.Core.Execution;
using Client.Core.Logging;
using Client.Core.Session;
using Client.Core.Settings;
using Client.Core.Storage;
using Engine.Scripting2.Runtime.Lib.LocalStorage;
using System.Collections.Immutable;
using System.Text.Json.Serialization;

using Task = System.Threading.Tasks.Task;
using Client.Glossary;

namespace Client.Core;

// PropertyNameCaseInsensitive only affects reading: a JSON key "userid" still binds to a property
// named UserId. Each registered converter replaces the built-in handling for its target type
// wherever that type appears. A type that is neither listed in a JsonSerializable attribute nor
// reachable from one gets no generated metadata, and serializing it through this context throws.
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
public partial class ClientCoreJsonContext : JsonSerializerContext
{
}
