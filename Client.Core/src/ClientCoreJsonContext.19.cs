/*
 * Declares a compile-time System.Text.Json serializer context. The source generator reads the
 * attributes on the partial class and emits serialization metadata for each root type listed with
 * JsonSerializable and for the types reachable from those roots. Callers pass this context, or one
 * of its generated type-info properties, to JsonSerializer, so these types can be serialized
 * without runtime reflection. The options set here apply to every type the context handles.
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

namespace Client.Core
{
    // PropertyNameCaseInsensitive affects reading only: a JSON key "userId", "UserId" or "USERID"
    // binds to the same property. The listed converters are registered for the whole context, so
    // any property of a matching type inside any root graph uses them. A new root type needs its
    // own JsonSerializable line, because a type that is neither listed nor reachable from a listed
    // root gets no generated metadata from this context.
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
}
