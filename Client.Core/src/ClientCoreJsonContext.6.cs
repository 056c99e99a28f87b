/*
 * Declares a System.Text.Json serializer context that names the root types for client state,
 * stored entities, contract DTOs and log records, and sets the options that all of their generated
 * serializers share. Each JsonSerializable attribute makes the source generator emit metadata for
 * that type and for the types reachable from its members, so serialization runs from that
 * metadata. The class is partial so the generator can add its members. The warning suppressions
 * cover the whole file and are restored at its end.
 */
#pragma warning disable CS0162, CS0219, CS0618, CS1573, CS8019, CS8600, CS8601, CS8602, CS8603, CS8604, CS8605, CS8613, CS8614, CS8615, CS8619, CS8620, CS8631, CS8762, CS8765
#nullable disable annotations

using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Client.Core
{
    // A type must be listed here or be reachable from a listed type to be serialized through this
    // context; asking the context for an unlisted type fails at runtime. Generic entries cover
    // only the closed form shown, such as ResponseContainerDto of AppPackageDto. With
    // PropertyNameCaseInsensitive, a payload key "userId" or "USERID" binds to the same property
    // on read, and written names stay unchanged. The listed converters apply to every property of
    // their target type across all these roots.
    [JsonSerializable(typeof(ClientState))]
    [JsonSerializable(typeof(Client.Core.Execution.JobStates))]
    [JsonSerializable(typeof(Client.Core.Storage.RemoteCachedState))]
    [JsonSerializable(typeof(Client.Core.Contract.UserDto))]
    [JsonSerializable(typeof(Client.Core.Contract.EnvironmentClientResponse))]
    [JsonSerializable(typeof(Client.Core.Contract.BlobDto))]
    [JsonSerializable(typeof(Client.Core.Contract.ResponseContainerDto<Client.Core.Contract.AppPackageDto>))]
    [JsonSerializable(typeof(Client.Core.Contract.NavAppDto))]
    [JsonSerializable(typeof(IReadOnlyCollection<Client.Core.Contract.VariableDto>))]
    [JsonSerializable(typeof(Client.Core.Contract.ErrorsContainerDto))]
    [JsonSerializable(typeof(Client.Core.Session.SessionState))]
    [JsonSerializable(typeof(Client.Core.Contract.ModuleDto))]
    [JsonSerializable(typeof(Client.Core.Contract.DiagnosticSessionDto))]
    [JsonSerializable(typeof(Client.Core.Logging.ScriptLog))]
    [JsonSerializable(typeof(Client.Core.Logging.ScriptHttpTraceLog))]
    [JsonSerializable(typeof(Client.Core.Contract.TraceLogs))]
    [JsonSerializable(typeof(Client.Core.Contract.HttpLog))]
    [JsonSerializable(typeof(Client.Glossary.PreloadResourceId))]
    [JsonSerializable(typeof(Client.Core.Storage.QueuedExecutionGroupEntity))]
    [JsonSerializable(typeof(Engine.Scripting2.Runtime.Lib.LocalStorage.Entry))]
    [JsonSerializable(typeof(Client.Core.Contract.LanguageResponseDto))]
    [JsonSerializable(typeof(Client.Glossary.AppContentKey))]
    [JsonSourceGenerationOptions(
        PropertyNameCaseInsensitive = true,
        Converters = new[]
        {
            typeof(Client.Glossary.AppIdConverter),
            typeof(Client.Glossary.ApplicationPackageIdConverter),
            typeof(Client.Glossary.AppVersionConverter),
            typeof(DictionaryAppVersionReferenceKeyJsonConverter),
            typeof(Client.Glossary.AuthenticationConfigurationIdConverter),
            typeof(Client.Glossary.ConnectorExecutionIdConverter),
            typeof(Client.Glossary.ConnectorIdConverter),
            typeof(Client.Glossary.ConnectorTaskIdConverter),
            typeof(Client.Glossary.DiagnosticSessionIdConverter),
            typeof(Client.Glossary.EdgeUrlConverter),
            typeof(Client.Glossary.EnvironmentIdConverter),
            typeof(Client.Glossary.ExecutionIdConverter),
            typeof(Client.Glossary.InboxIdConverter),
            typeof(Client.Glossary.InboxTaskIdConverter),
            typeof(Client.Glossary.ModuleIdConverter),
            typeof(Client.Glossary.ModuleVersionConverter),
            typeof(Client.Glossary.NavAppElementIdConverter),
            typeof(Client.Glossary.OrganizationIdConverter),
            typeof(Client.Glossary.QueuedExecutionIdConverter),
            typeof(Client.Glossary.StepIdConverter),
            typeof(Client.Glossary.StepInstanceIdConverter),
            typeof(Client.Glossary.SystemVariableIdConverter),
            typeof(Client.Glossary.TreasureIdConverter),
            typeof(Client.Glossary.UserIdConverter),
            typeof(Client.Glossary.PreloadResourceIdConverter),
            typeof(Client.Glossary.LibraryItemIdConverter),
            typeof(Client.Glossary.LibraryItemVersionConverter)
        })]
    public partial class ClientCoreJsonContext : JsonSerializerContext
    {
    }
}

#pragma warning restore CS0162, CS0219, CS0618, CS1573, CS8019, CS8600, CS8601, CS8602, CS8603, CS8604, CS8605, CS8613, CS8614, CS8615, CS8619, CS8620, CS8631, CS8762, CS8765
