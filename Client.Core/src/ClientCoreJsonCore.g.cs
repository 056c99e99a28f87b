using System.Collections.Generic;
using System.Text.Json.Serialization;
using Client.Core.Contract;
using Client.Core.Execution;
using Client.Core.Logging;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Glossary;
using HttpLog = Client.Core.Contract.HttpLog;
using UserDto = Client.Core.Contract.UserDto;

namespace Client.Core
{
    /// <summary>
    /// Source-generated JSON serialization metadata for use with the System.Text.Json source generator.
    /// </summary>
    [JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true, Converters = [typeof(AppIdConverter), typeof(ApplicationPackageIdConverter), typeof(AppVersionConverter), typeof(DictionaryAppVersionReferenceKeyJsonConverter), typeof(AuthenticationConfigurationIdConverter), typeof(ConnectorExecutionIdConverter), typeof(ConnectorIdConverter), typeof(ConnectorTaskIdConverter), typeof(DiagnosticSessionIdConverter), typeof(EdgeUrlConverter), typeof(EnvironmentIdConverter), typeof(ExecutionIdConverter), typeof(InboxIdConverter), typeof(InboxTaskIdConverter), typeof(ModuleIdConverter), typeof(ModuleVersionConverter), typeof(NavAppElementIdConverter), typeof(OrganizationIdConverter), typeof(QueuedExecutionIdConverter), typeof(StepIdConverter), typeof(StepInstanceIdConverter), typeof(SystemVariableIdConverter), typeof(TreasureIdConverter), typeof(UserIdConverter), typeof(PreloadResourceIdConverter), typeof(LibraryItemIdConverter), typeof(LibraryItemVersionConverter)])]
    [JsonSerializable(typeof(ClientState))]
    [JsonSerializable(typeof(JobStates))]
    [JsonSerializable(typeof(RemoteCachedState))]
    [JsonSerializable(typeof(UserDto))]
    [JsonSerializable(typeof(Client.Core.Contract.EnvironmentClientResponse))]
    [JsonSerializable(typeof(Client.Core.Contract.BlobDto))]
    [JsonSerializable(typeof(ResponseContainerDto<AppPackageDto>))]
    [JsonSerializable(typeof(NavAppDto))]
    [JsonSerializable(typeof(IReadOnlyCollection<VariableDto>))]
    [JsonSerializable(typeof(ErrorsContainerDto))]
    [JsonSerializable(typeof(SessionState))]
    [JsonSerializable(typeof(Client.Core.Contract.ModuleDto))]
    [JsonSerializable(typeof(Client.Core.Contract.DiagnosticSessionDto))]
    [JsonSerializable(typeof(ScriptLog))]
    [JsonSerializable(typeof(ScriptHttpTraceLog))]
    [JsonSerializable(typeof(TraceLogs))]
    [JsonSerializable(typeof(Client.Core.Contract.HttpLog))]
    [JsonSerializable(typeof(PreloadResourceId))]
    [JsonSerializable(typeof(QueuedExecutionGroupEntity))]
    [JsonSerializable(typeof(Engine.Scripting2.Runtime.Lib.LocalStorage.Entry))]
    [JsonSerializable(typeof(LanguageResponseDto))]
    [JsonSerializable(typeof(AppContentKey))]
    [JsonSerializable(typeof(EncryptionInformation.DTO))]
    public partial class ClientCoreJsonContext: JsonSerializerContext
    {
    }
}
