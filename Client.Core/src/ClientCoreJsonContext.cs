/*
 * Declares a System.Text.Json serializer context that holds prebuilt serialization metadata for
 * the client's persisted state, job and session state, contract DTOs, logs and storage entities.
 * Callers pass this context, or its per-type metadata, to JsonSerializer so that these types are
 * read and written without reflection. One set of options covers every listed type: property names
 * match without regard to case when reading, and the listed converters handle the glossary
 * identifier and version types wherever they appear. A type with no metadata in this context
 * cannot be serialized through it and fails at runtime.
 */
namespace Client.Core
{
    // Each JsonSerializable attribute registers a root type, and types reachable through its
    // properties get metadata as well, so only entry points need to be listed here. Generic types
    // must appear in the exact closed form that callers serialize: for example,
    // IReadOnlyCollection<VariableDto> is registered, so a List<VariableDto> passed as its own
    // type gets no metadata from that entry. The serializer uses the first converter in the
    // Converters array whose CanConvert accepts a type. Adding a glossary type that needs custom
    // JSON therefore means appending its converter to that array.
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.ClientState))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Execution.JobStates))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Storage.RemoteCachedState))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.UserDto))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.EnvironmentClientResponse))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.BlobDto))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.ResponseContainerDto<global::Client.Core.Contract.AppPackageDto>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.NavAppDto))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.IReadOnlyCollection<global::Client.Core.Contract.VariableDto>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.ErrorsContainerDto))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Session.SessionState))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.ModuleDto))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.DiagnosticSessionDto))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Logging.ScriptLog))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Logging.ScriptHttpTraceLog))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.TraceLogs))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.HttpLog))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Glossary.PreloadResourceId))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Storage.QueuedExecutionGroupEntity))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Engine.Scripting2.Runtime.Lib.LocalStorage.Entry))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Core.Contract.LanguageResponseDto))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Client.Glossary.AppContentKey))]
    [global::System.Text.Json.Serialization.JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true, Converters = new global::System.Type[] {typeof(global::Client.Glossary.AppIdConverter), typeof(global::Client.Glossary.ApplicationPackageIdConverter), typeof(global::Client.Glossary.AppVersionConverter), typeof(global::DictionaryAppVersionReferenceKeyJsonConverter), typeof(global::Client.Glossary.AuthenticationConfigurationIdConverter), typeof(global::Client.Glossary.ConnectorExecutionIdConverter), typeof(global::Client.Glossary.ConnectorIdConverter), typeof(global::Client.Glossary.ConnectorTaskIdConverter), typeof(global::Client.Glossary.DiagnosticSessionIdConverter), typeof(global::Client.Glossary.EdgeUrlConverter), typeof(global::Client.Glossary.EnvironmentIdConverter), typeof(global::Client.Glossary.ExecutionIdConverter), typeof(global::Client.Glossary.InboxIdConverter), typeof(global::Client.Glossary.InboxTaskIdConverter), typeof(global::Client.Glossary.ModuleIdConverter), typeof(global::Client.Glossary.ModuleVersionConverter), typeof(global::Client.Glossary.NavAppElementIdConverter), typeof(global::Client.Glossary.OrganizationIdConverter), typeof(global::Client.Glossary.QueuedExecutionIdConverter), typeof(global::Client.Glossary.StepIdConverter), typeof(global::Client.Glossary.StepInstanceIdConverter), typeof(global::Client.Glossary.SystemVariableIdConverter), typeof(global::Client.Glossary.TreasureIdConverter), typeof(global::Client.Glossary.UserIdConverter), typeof(global::Client.Glossary.PreloadResourceIdConverter), typeof(global::Client.Glossary.LibraryItemIdConverter), typeof(global::Client.Glossary.LibraryItemVersionConverter)})]
    public partial class ClientCoreJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext
    {
    }
}
