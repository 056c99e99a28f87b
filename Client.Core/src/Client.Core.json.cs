/*
 * Declares a System.Text.Json source-generated serializer context for the client's stored state,
 * job and session records, log entries and server contract types. At build time the generator
 * fills in the partial class with metadata and serialization code for each listed type and the
 * types reachable from it, so these types do not rely on runtime reflection. Callers get that
 * metadata through the context, for example by passing its generated type info or options to
 * JsonSerializer. A type with no metadata here, directly or through a listed type, cannot be
 * handled by this context.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;



namespace Client.Core
{
// Closed generics and collections such as IReadOnlyCollection of VariableDto are listed whole, so
// they can be the top-level value of a payload. Property names match without regard to case when
// reading. The listed converters are added to the context's options and take over their own types,
// such as identifiers, versions and dictionary keys, wherever those types appear.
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
[JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true, Converters = new[]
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
