/*
 * Declares a System.Text.Json source-generated serialization context. The source generator
 * completes the partial ClientCoreJsonContext class with compile-time metadata for each type named
 * in a JsonSerializable attribute and for the types reachable from them. Callers pass this
 * context, or one of its generated type-info properties, to JsonSerializer in place of
 * reflection-based serialization. A type that is neither listed nor reachable from a listed type
 * has no metadata in this context. The options attribute applies to the whole context, wherever it
 * sits among the JsonSerializable attributes.
 */
using Client.Core.Storage;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Client.Core.Contract;
using Client.Core.Execution;
using Client.Core.Session;
using Client.Core.Logging;
using Client.Glossary;
using Engine.Scripting2.Runtime.Lib.LocalStorage;

namespace Client.Core;

// On read, property names match regardless of case. Each listed converter is registered for the
// entire context, so it handles its target type wherever that type appears in any serialized
// graph.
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
    typeof(LibraryItemVersionConverter)]
)]
[JsonSerializable(typeof(InteractiveAuthenticationContractBaseDto))]
[JsonSerializable(typeof(OAuthInteractiveAuthenticationContract))]
[JsonSerializable(typeof(OpenIdInteractiveAuthenticationContract))]

public partial class ClientCoreJsonContext : JsonSerializerContext;
