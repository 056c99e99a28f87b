/*
 * Supplies compile-time System.Text.Json metadata, so the listed client, session, logging and
 * storage types can be serialized without runtime reflection. The class body stays empty because
 * the source generator completes this partial class from the attributes. Callers pass this
 * context, or its generated type-info properties, to JsonSerializer.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using Client.Core.Contract;
using Client.Core.Execution;
using Client.Core.Logging;
using Client.Core.Login;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Glossary;
using Engine.Scripting2.Runtime.Lib.LocalStorage;

namespace Client.Core;

// Each attribute registers one root type; types reachable through its properties get metadata too,
// but an unlisted, unreachable type has none here. Generic types need the closed form, e.g.
// ResponseContainerDto<AppPackageDto>. The options make reads match "userId" to a UserId property
// regardless of case, and the converters handle the listed id and version value types.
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
[JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true, Converters = [typeof(AppIdConverter), typeof(ApplicationPackageIdConverter), typeof(AppVersionConverter), typeof(DictionaryAppVersionReferenceKeyJsonConverter), typeof(AuthenticationConfigurationIdConverter), typeof(ConnectorExecutionIdConverter), typeof(ConnectorIdConverter), typeof(ConnectorTaskIdConverter), typeof(DiagnosticSessionIdConverter), typeof(EdgeUrlConverter), typeof(EnvironmentIdConverter), typeof(ExecutionIdConverter), typeof(InboxIdConverter), typeof(InboxTaskIdConverter), typeof(ModuleIdConverter), typeof(ModuleVersionConverter), typeof(NavAppElementIdConverter), typeof(OrganizationIdConverter), typeof(QueuedExecutionIdConverter), typeof(StepIdConverter), typeof(StepInstanceIdConverter), typeof(SystemVariableIdConverter), typeof(TreasureIdConverter), typeof(UserIdConverter), typeof(PreloadResourceIdConverter), typeof(LibraryItemIdConverter), typeof(LibraryItemVersionConverter)])]
public partial class ClientCoreJsonContext : JsonSerializerContext
{
}
