/*
 * Declares a System.Text.Json serialization context that provides build-time metadata for the
 * client's persisted state, session data, logs and server DTOs. Each type named in a
 * JsonSerializable attribute becomes a root that the context can read and write, along with the
 * types reachable from it. The Entry alias binds that name to the local-storage type.
 */
using Client.Core.Contract;
using Client.Core.Execution;
using Client.Core.Logging;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Glossary;
using Engine.Scripting2.Runtime.Lib.LocalStorage;
using ElbeRix.Flow.Engine.Model;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text.Json;
using System.Text.Json.Serialization;
using Entry = Engine.Scripting2.Runtime.Lib.LocalStorage.Entry;

namespace Client.Core;

// These options apply to every root type in this context. With case-insensitive matching, a JSON
// property "userid" still binds to a property named UserId when reading. The converters listed
// here apply to any property of a matching type in any root, so no per-property attribute is
// needed; a new identifier or version type needs its converter added to this list.
[JsonSourceGenerationOptions(
    PropertyNameCaseInsensitive = true, Converters = [
        typeof(AppIdConverter), typeof(ApplicationPackageIdConverter), typeof(AppVersionConverter),
        typeof(DictionaryAppVersionReferenceKeyJsonConverter), typeof(AuthenticationConfigurationIdConverter),
        typeof(ConnectorExecutionIdConverter), typeof(ConnectorIdConverter), typeof(ConnectorTaskIdConverter),
        typeof(DiagnosticSessionIdConverter), typeof(EdgeUrlConverter), typeof(EnvironmentIdConverter), typeof(ExecutionIdConverter),
        typeof(InboxIdConverter), typeof(InboxTaskIdConverter), typeof(ModuleIdConverter), typeof(ModuleVersionConverter),
        typeof(NavAppElementIdConverter), typeof(OrganizationIdConverter), typeof(QueuedExecutionIdConverter),
        typeof(StepIdConverter), typeof(StepInstanceIdConverter), typeof(SystemVariableIdConverter),
        typeof(TreasureIdConverter), typeof(UserIdConverter), typeof(PreloadResourceIdConverter),
        typeof(LibraryItemIdConverter), typeof(LibraryItemVersionConverter)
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
public partial class ClientCoreJsonContext : JsonSerializerContext;
