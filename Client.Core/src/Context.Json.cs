/*
 * Provides compile-time System.Text.Json metadata for the client's persisted state, service DTOs,
 * logs and storage entries, so they can be serialized without runtime reflection. The generator
 * fills in the partial class, and callers pass its Default instance or typed properties such as
 * Default.ClientState to JsonSerializer. Every type listed here shares one set of options.
 */
using Client.Core.Contract;
using Client.Core.Execution;
using Client.Core.Logging;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Glossary;
using Engine.Scripting2.Runtime.Lib.LocalStorage;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Client.Core {
    // Types reachable from the listed roots also get metadata, but a root type absent from this
    // list has none in this context, so serializing it through the context fails.
    // PropertyNameCaseInsensitive affects reading only: a JSON name like "userid" still binds to a
    // UserId property. Each listed converter is registered in the generated options, so it applies
    // wherever its target type appears in any of these graphs.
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
    ]
    )]
    public partial class ClientCoreJsonContext : JsonSerializerContext {
    }
}
