/*
 * Declares the System.Text.Json source-generation context that gives the client core its JSON
 * metadata for state, storage, contract, logging and glossary types. The System.Text.Json source
 * generator reads the attributes on the partial class and supplies the generated members, so
 * serializing through this context needs no runtime reflection. The listed converters apply to
 * every type handled by this context.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Client.Core;

// Each attribute names a root type, and the generator also covers the types reachable from these
// roots through their properties. A type that is neither listed nor reachable has no metadata in
// this context, so adding a new serialized type means adding an attribute here.
// PropertyNameCaseInsensitive makes reads match JSON property names regardless of case. The
// converters handle the glossary and key types wherever they appear in these graphs.
[JsonSerializable(typeof(ClientState))]
[JsonSerializable(typeof(Client.Core.Execution.JobStates))]
[JsonSerializable(typeof(Client.Core.Storage.RemoteCachedState))]
[JsonSerializable(typeof(Client.Core.Contract.UserDto))]
[JsonSerializable(typeof(Client.Core.Contract.EnvironmentClientResponse))]
[JsonSerializable(typeof(Client.Core.Contract.BlobDto))]
[JsonSerializable(typeof(Client.Core.Contract.ResponseContainerDto<Client.Core.Contract.AppPackageDto>))]
[JsonSerializable(typeof(Client.Core.Contract.NavAppDto))]
[JsonSerializable(typeof(IReadOnlyCollection<Contract.VariableDto>))]
[JsonSerializable(typeof(Client.Core.Contract.ErrorsContainerDto))]
[JsonSerializable(typeof(Client.Core.Session.SessionState))]
[JsonSerializable(typeof(Contract.ModuleDto))]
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
    Converters = [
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
        typeof(Client.Glossary.LibraryItemVersionConverter),
])]
public partial class ClientCoreJsonContext : JsonSerializerContext
{
}
