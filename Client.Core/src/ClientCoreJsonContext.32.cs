/*
 * Declares a System.Text.Json source-generated serializer context, which produces compile-time
 * serialization metadata for the listed types: client and job state, remote cache and session
 * state, service DTOs, logs and storage entries. The options attribute applies to every type the
 * context generates. Its converters let the strongly typed id and version values read and write in
 * their JSON forms wherever they appear inside those types.
 */
using Client.Core.Contract;
using Client.Core.Execution;
using Client.Core.Logging;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Glossary;
using Engine.Scripting2.Runtime.Lib.LocalStorage;
using System.Text.Json.Serialization;

namespace Client.Core
{
    // When reading, property names match case-insensitively, so a JSON key "userid" binds to a
    // UserId property. A converter listed here applies only to types reached through this context.
    // A type not named in a JsonSerializable attribute below gets no generated metadata from this
    // context.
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
    { }
}
