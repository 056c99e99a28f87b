/*
 * Declares a System.Text.Json source-generated serializer context, so the listed state, DTO, log
 * and storage types get serialization metadata produced at compile time instead of through runtime
 * reflection. Types reachable from these roots, such as their property types, are covered as well.
 * The options attribute sets shared settings for all of that metadata: one list of converters,
 * mostly for identifier and version types, and case-insensitive property-name matching when
 * reading. Callers hand this context's generated type info to the serializer.
 */
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using Client.Core.Authentication;
using Client.Core.Contract;
using Client.Core.Execution;
using Client.Core.Login;
using Client.Core.Logging;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Glossary;
using Engine.Scripting2.Runtime.Lib.LocalStorage;
using ElbeRix.Flow.Engine.Model;
using Entry = Engine.Scripting2.Runtime.Lib.LocalStorage.Entry;

namespace Client.Core;

// These options cover every type this context generates metadata for, so each listed converter is
// used wherever its type appears in those graphs. With case-insensitive matching, a payload key
// such as "appId" or "AppId" binds to the same property on read.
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
    ])]
[JsonSerializable(typeof(AppContentKey))]
[JsonSerializable(typeof(PreloadResourceId))]
[JsonSerializable(typeof(ClientState))]
[JsonSerializable(typeof(SessionState))]
[JsonSerializable(typeof(JobStates))]
[JsonSerializable(typeof(RemoteCachedState))]
[JsonSerializable(typeof(IReadOnlyCollection<VariableDto>))]
[JsonSerializable(typeof(EnvironmentClientResponse))]
[JsonSerializable(typeof(ErrorsContainerDto))]
[JsonSerializable(typeof(Entry))]
[JsonSerializable(typeof(ModuleDto))]
[JsonSerializable(typeof(NavAppDto))]
[JsonSerializable(typeof(BlobDto))]
[JsonSerializable(typeof(UserDto))]
[JsonSerializable(typeof(LanguageResponseDto))]
[JsonSerializable(typeof(DiagnosticSessionDto))]
[JsonSerializable(typeof(ResponseContainerDto<AppPackageDto>))]
[JsonSerializable(typeof(ScriptLog))]
[JsonSerializable(typeof(ScriptHttpTraceLog))]
[JsonSerializable(typeof(QueuedExecutionGroupEntity))]
[JsonSerializable(typeof(TraceLogs))]
[JsonSerializable(typeof(HttpLog))]
public partial class ClientCoreJsonContext : JsonSerializerContext;
