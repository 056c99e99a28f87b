/*
 * Gives System.Text.Json a compile-time serializer context for the client core. The source
 * generator emits serialization metadata for each type named in a JsonSerializable attribute. The
 * options attribute adds case-insensitive property matching and registers a shared set of
 * converters for all serialization done through this context.
 */
namespace Client.Core;

using Client.Core.Contract;
using Client.Core.Execution;
using Client.Core.LibraryItem;
using Client.Core.Logging;
using Client.Core.Session;
using Client.Core.Storage;
using Client.Glossary;
using Engine.Scripting2.Runtime.Lib.Http;
using ElbeRix.Flow.Engine;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using EnvironmentId = Client.Glossary.EnvironmentId;

using AppContentKey = Client.Glossary.AppContentKey;

// Only these root types, and the types reachable from their members, get generated metadata.
// Serializing any other type through this context is not supported, so a new payload type must be
// added here. The local-storage Entry is written fully qualified, and AppContentKey goes through
// its alias, so each name resolves to one type despite the many imported namespaces. Each listed
// converter handles its target type wherever that type appears in these graphs.
[JsonSerializable(typeof(ClientState))]
[JsonSerializable(typeof(JobStates))]
[JsonSerializable(typeof(UserDto))]
[JsonSerializable(typeof(IReadOnlyCollection<VariableDto>))]
[JsonSerializable(typeof(EnvironmentClientResponse))]
[JsonSerializable(typeof(BlobDto))]
[JsonSerializable(typeof(ResponseContainerDto<AppPackageDto>))]
[JsonSerializable(typeof(RemoteCachedState))]
[JsonSerializable(typeof(NavAppDto))]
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
[JsonSerializable(typeof(Engine.Scripting2.Runtime.Lib.LocalStorage.Entry))]
[JsonSerializable(typeof(LanguageResponseDto))]
[JsonSerializable(typeof(AppContentKey))]
[JsonSourceGenerationOptions(PropertyNameCaseInsensitive = true, Converters = [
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
])]
public partial class ClientCoreJsonContext : JsonSerializerContext
{}
