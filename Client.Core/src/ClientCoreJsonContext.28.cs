    /*
     * Declares a System.Text.Json serializer context that supplies serialization metadata ahead of
     * time for the client's persisted state, its service DTOs and its log records. Each
     * JsonSerializable attribute names one root type. Types reachable through a root's properties
     * are covered with it. A new top-level type must get its own attribute, and each closed
     * generic such as ResponseContainerDto<AppPackageDto> needs its own entry, or the context
     * cannot handle it. The class body stays empty because System.Text.Json fills in the partial
     * class from these attributes.
     */
    using System.Text.Json.Serialization;
    using Client.Core.Logging;
    using Client.Core.Session;
    using Client.Core.Telemetry;
    using Client.Core.Storage;
    using Client.Core.Contract;
    using Client.Core.Execution;
    using Client.Glossary;
    using Engine.Scripting2.Runtime.Lib.LocalStorage;

    namespace Client.Core;

    // These options become the context's default options, so every converter listed here takes
    // part in serializing any type in the context wherever its target type appears in an object
    // graph, including nested properties and dictionary keys. PropertyNameCaseInsensitive only
    // affects reading: a JSON property such as "userId" or "USERID" binds to UserId. With no
    // naming policy set, output uses the declared property names unchanged.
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
                                typeof(LibraryItemVersionConverter)])]
    [JsonSerializable(typeof(ClientState))]
    [JsonSerializable(typeof(Execution.JobStates))]
    [JsonSerializable(typeof(Storage.RemoteCachedState))]
    [JsonSerializable(typeof(Contract.UserDto))]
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
    public partial class ClientCoreJsonContext: JsonSerializerContext
    { }
