/*
 * Declares a System.Text.Json serializer context whose serialization metadata for the listed
 * client state, DTO, log and identifier types is generated at compile time by the source
 * generator, which supplies the rest of this partial class. Callers hand this context, or its
 * generated type-info properties, to JsonSerializer instead of relying on reflection. The options
 * and converters declared here are shared by every type the context serializes.
 */
using System.Text.Json.Serialization;
using Client.Core.Contract;
using Client.Core.Execution;
using Client.Core.ExpressionEvaluation;
using Client.Core.Expressions;
using Client.Core.Logging;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Glossary;
using Engine.Scripting2.Runtime.Lib.AsyncTasks;
using Engine.Scripting2.Runtime.Lib.LocalStorage;
using ElbeRix.Flow.Engine.Module;

namespace Client.Core;

// Property names match regardless of case when reading JSON. Each listed converter is added to the
// context's options, so identifier and version values nested anywhere in a registered type go
// through that converter. Generic types such as the response container need their closed form
// listed explicitly to get generated metadata.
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
[JsonSerializable(typeof(SessionState))]
[JsonSerializable(typeof(JobStates))]
[JsonSerializable(typeof(RemoteCachedState))]
[JsonSerializable(typeof(UserDto))]
[JsonSerializable(typeof(EnvironmentClientResponse))]
[JsonSerializable(typeof(BlobDto))]
[JsonSerializable(typeof(ResponseContainerDto<AppPackageDto>))]
[JsonSerializable(typeof(Client.Core.Contract.ModuleDto))]
[JsonSerializable(typeof(NavAppDto))]
[JsonSerializable(typeof(IReadOnlyCollection<VariableDto>))]
[JsonSerializable(typeof(ErrorsContainerDto))]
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
