/*
 * Declares a System.Text.Json source-generated serializer context. Each JsonSerializable attribute
 * names a root type whose serialization metadata the generator emits at build time, covering types
 * reachable from its members too, so client state, DTOs, logs and storage entries can be read and
 * written without runtime reflection. The class body is empty and partial because the source
 * generator supplies the members, including a typed info property per listed type. The options
 * attribute at the top applies to every listed type alike.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

using Client.Core.Contract;
using Client.Core.Execution;
using Client.Core.Logging;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Glossary;
using Engine.Scripting2.Runtime.Lib.LocalStorage;


namespace Client.Core;


// PropertyNameCaseInsensitive makes deserialization bind JSON names regardless of case, so a
// property named UserId accepts "userId", "UserID" or "USERID" alike; serialization output is not
// affected by this flag. The converters in the list become part of this context's options, so they
// take effect wherever their target types appear inside any type listed below, including nested
// members and collection elements. A type serialized through this context that needs custom
// conversion relies on its converter being registered here, since the context does not pick up
// converters declared elsewhere unless they are attached to the type or member itself.
[JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true,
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

// State
[JsonSerializable(typeof(ClientState))]

// JobStates
[JsonSerializable(typeof(JobStates))]

// RemoteCachedState
[JsonSerializable(typeof(RemoteCachedState))]


// UserDto
[JsonSerializable(typeof(UserDto))]


// EnvironmentClientResponse
[JsonSerializable(typeof(EnvironmentClientResponse))]


// BlobDto
[JsonSerializable(typeof(BlobDto))]


// ResponseContainerDto<AppPackageDto>
[JsonSerializable(typeof(ResponseContainerDto<AppPackageDto>))]


// NavAppDto
[JsonSerializable(typeof(NavAppDto))]


// IReadOnlyCollection<VariableDto>
[JsonSerializable(typeof(IReadOnlyCollection<VariableDto>))]


// ErrorsContainerDto
[JsonSerializable(typeof(ErrorsContainerDto))]

// SessionState
[JsonSerializable(typeof(SessionState))]


// ModuleDto
[JsonSerializable(typeof(ModuleDto))]


// DiagnosticSessionDto
[JsonSerializable(typeof(DiagnosticSessionDto))]


// ScriptLog
[JsonSerializable(typeof(ScriptLog))]


// ScriptHttpTraceLog
[JsonSerializable(typeof(ScriptHttpTraceLog))]


// TraceLogs
[JsonSerializable(typeof(TraceLogs))]

// HttpLog
[JsonSerializable(typeof(HttpLog))]


// PreloadResourceId
[JsonSerializable(typeof(PreloadResourceId))]


// QueuedExecutionGroupEntity
[JsonSerializable(typeof(QueuedExecutionGroupEntity))]


// Entry
[JsonSerializable(typeof(Entry))]

[JsonSerializable(typeof(LanguageResponseDto))]
[JsonSerializable(typeof(AppContentKey))]
public partial class ClientCoreJsonContext : JsonSerializerContext
{
}
