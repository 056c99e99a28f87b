/*
 * Runs a connector task on a remote agent and turns the agent's reply into a dictionary of named
 * values. ExecuteAsync first uploads any stored binaries that the arguments reference and resolves
 * the module versions. ExecuteTaskInternal then posts the arguments as JSON, using a serializer
 * version cached per connector. It can rerun itself after an unsupported-media-type reply or
 * through a connector error handler. An Accepted reply with a Location, or a lost reply after the
 * body was sent, switches to polling until the result is ready. Trace data the agent reports is
 * fetched and copied into the app log.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Client.Core.Authentication;
using Client.Core.Contract;
using Client.Core.Failures;
using Client.Core.Logging;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Core.Network.Resilience;
using Client.Core.Storage;
using Client.Glossary;
using Engine.Parser;
using Engine.Parser.Writers;
using Engine.Scripting2.Runtime;
using Microsoft.Extensions.Caching.Memory;
using ElbeRix.Flow.Engine.Context;
using ElbeRix.Flow.Engine.Logging;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework.Util;

namespace Client.Core;

public class ConnectorTaskExecutorService(IRemoteChannel remoteChannel, IEnvironmentRequests environmentRequests, IConnectorRetryOptions connectorRetryOptions, IExecutionStorageManager executionStorageManager, ITreasureUploaderService treasureUploaderService, IAuthenticationTokenStateResolver authenticationTokenStateResolver, IConnectorErrorHandlerFactory connectorErrorHandlerFactory, IForegroundWaiter foregroundWaiter, IMemoryCache memoryCache)
    : IConnectorTaskExecutor
{
    /// <summary>
    /// Sent with every execute request, so a status lookup can find the same execution later even
    /// if the original reply is lost.
    /// </summary>
    private const string ExecutionIdHeader = "X-Machine-Execution-Id";
    private const string XTraceHeader = "X-Trace";
    /// <summary>
    /// Longest time one polling round waits for the app to return to the foreground before failing
    /// with a timeout.
    /// </summary>
    private static readonly TimeSpan MaxForegroundWait = TimeSpan.FromHours(24);

    /// <summary>
    /// Entry point. Uploads the referenced binaries and resolves the modules before any request is
    /// made, so the agent never receives references it cannot fetch.
    /// </summary>
    public async Task<IReadOnlyDictionary<string, Value>> ExecuteAsync(
        IExecutionContext executionContext,
        AppId appId,
        AppVersion appVersion,
        IMaybe<ConnectorId> connectorId,
        IReadOnlyList<ModuleId> moduleRefs,
        ConnectorTaskId connectorTaskId,
        bool shouldTrace,
        IReadOnlyDictionary<string, Value> arguments,
        CancellationToken cancellationToken)
    {
        var vault = await executionStorageManager.GetTreasureVault(executionContext.RootExecutionIdentity);

        // A hash set keeps each storage entry id once, so a binary that appears in several
        // arguments is uploaded only once.
        var ids = await arguments.Values.ToAsyncEnumerable()
            .SelectMany(v => BinaryFinder.FindAllStorageEntryIds(v))
            .ToHashSetAsync(cancellationToken: cancellationToken);

        foreach (var id in ids)
        {
            // The connector id is needed only when at least one binary has to be uploaded; with no
            // ids the loop never runs and a missing id is not an error.
            await treasureUploaderService.UploadTreasure(
                connectorId.Otherwise(() => throw new ArgumentException("Missing connector id when uploading files, re-save application, or update component, and re-run again")),
                StorageToTreasureAdapter.ToTreasureId(id),
                executionContext.Treasurer,
                vault,
                cancellationToken);
        }

        // Null rather than an empty dictionary when there are no module references, which leaves
        // the "moduleVersions" property out of the request body.
        var modules = moduleRefs.Any()
            ? moduleRefs.Select(m =>
                executionContext.ModuleSupplier.GetModuleVersion(m)
                    .Otherwise(() => throw new ArgumentException($"Unable to resolve defined module reference: {m.Value}")))
                .ToDictionary()
            : null;

        return await ExecuteTaskInternal(executionContext, appId, appVersion, connectorId, connectorTaskId, shouldTrace, arguments, modules, new None<InternalStatusCode>(), cancellationToken);
    }

    private async Task<IReadOnlyDictionary<string, Value>> ExecuteTaskInternal(
        IExecutionContext executionContext,
        AppId appId,
        AppVersion appVersion,
        IMaybe<ConnectorId> connectorId,
        ConnectorTaskId connectorTaskId,
        bool shouldTrace,
        IReadOnlyDictionary<string, Value> arguments,
        Dictionary<ModuleId, ModuleVersion>? modules,
        IMaybe<InternalStatusCode> previousInternalStatusCode,
        CancellationToken cancellationToken)
    {
        // The auth token state is looked up only for a real connector id. Without one the request
        // carries no connector authorization.
        var state = connectorId.TryGetValue(out var id)
            ? await authenticationTokenStateResolver.GetAuthTokenState(new AuthenticationConfigurationId(id.Value), cancellationToken)
            : new None<AuthenticationTokenState>();
        // The serializer version that this connector accepts is cached after an
        // unsupported-media-type reply. Without a cached entry the Initial version is tried first.
        var resolvedVersionFromCache = memoryCache.TryGetValue(id, out EngineParserVersion resolvedVersion);
        var version = resolvedVersionFromCache ? resolvedVersion : EngineParserVersion.Initial;
        var writer = WriterFactory.CreateWriter(new ClientDataWriterConverterFactory(), version);
        var contentType = MediaTypeHeaderValue.Parse(writer.ContentType);
        // A fresh id on each attempt, including every rerun, so polling after a lost reply looks
        // up this attempt and not an earlier one.
        var connectorExecutionId = new ConnectorExecutionId(Guid.NewGuid());
        var requestWasSent = false;
        Exception? serializationFailure = null;

        // No response means the post failed after the body started streaming, so the outcome is
        // read from the execution status endpoint for this execution id.
        if (!(await Do()).TryGetValue(out var response))
        {
            return await HandleLocationResponse(environmentRequests.ExecutionStatus(executionContext.PackageId, appId, connectorTaskId, connectorExecutionId), connectorId, executionContext, version, cancellationToken);
        }

        // The response is disposed once it has been handled. HandleResponse and the handler
        // callback use it before this block exits.
        using (response)
        {
            // Trace logs are pulled only when the agent reports a trace reference and a connector
            // id is known, because the fetch needs both.
            if (response.TraceReference.TryGetValue(out var treasureId) && connectorId.TryGetValue(out var localConnectorId))
            {
                await LogFromResponse(treasureId, localConnectorId, executionContext, cancellationToken);
            }

            if (connectorErrorHandlerFactory.GetHandler(response.Headers).TryGetValue(out var handler))
            {
                // The handler receives the status from any previous round and a callback that
                // reruns the whole task, passing on the status it chooses. HandleResponse is
                // offered as the normal path for this response.
                return await handler.Handle(previousInternalStatusCode, connectorId, response.Content, async status => await ExecuteTaskInternal(executionContext, appId, appVersion, connectorId, connectorTaskId, shouldTrace, arguments, modules, new Some<InternalStatusCode>(status), cancellationToken), HandleResponse, cancellationToken);
            }

            return await HandleResponse();
        }

        // Wraps the post so that failures are sorted by how far the request got. requestWasSent
        // and serializationFailure are set inside the body callback for that purpose.
        async Task<IMaybe<RemoteResponse>> Do()
        {
            try
            {
                return (await remoteChannel.Post(environmentRequests.ExecuteTask(executionContext.PackageId, appId, appVersion, connectorTaskId), async stream =>
                {
                    // Set before writing, so any later failure is treated as one where the agent
                    // may already have started the execution.
                    requestWasSent = true;

                    try
                    {
                        await WriteParametersToStream(stream, arguments, connectorId, modules, state, writer, cancellationToken);
                    }
                    catch (Exception exception) when (exception is JsonException or NotSupportedException or ArgumentException)
                    {
                        // Remembered so a local serialization error is rethrown instead of being
                        // mistaken for a lost reply and polled for.
                        serializationFailure = exception;
                        throw;
                    }
                }, contentType, GetTaskHeaders(shouldTrace, connectorExecutionId), cancellationToken)).ToMaybe();
            }
            catch when (ShouldReadStartedExecution(requestWasSent, serializationFailure, cancellationToken))
            {
                return Actually.No<RemoteResponse>();
            }
        }

        // On unsupported media type, the version is resolved from the Allow header, cached for 24
        // hours, and the task is rerun. For example, if Initial fails and resolves to Initial
        // again, the first round caches it and the rerun, now reading it from the cache, throws
        // instead of looping.
        Task<IReadOnlyDictionary<string, Value>> HandleResponse()
        {
            if (response is { RemoteStatus: RemoteStatusCode.UnsupportedMediaType })
            {
                var resolvedEngineParserVersion = EngineVersionResolver.ResolveEngineParserVersion(
                    response.ContentHeaders.Contains("Allow") ? response.ContentHeaders.GetValues("Allow").ToList() : [],
                    null,
                    null);

                // A cached version that is rejected and resolves to itself cannot be improved by
                // another retry, so this check ends the recursion.
                if (resolvedVersionFromCache && version == resolvedEngineParserVersion)
                {
                    throw new InvalidOperationException("Agent is not compatible with the client, please update the client and agent.");
                }

                memoryCache.Set(id, resolvedEngineParserVersion, new MemoryCacheEntryOptions().SetAbsoluteExpiration(TimeSpan.FromHours(24)));

                return ExecuteTaskInternal(executionContext, appId, appVersion, connectorId, connectorTaskId, shouldTrace, arguments, modules, previousInternalStatusCode, cancellationToken);
            }

            return HandleExecutionResponse(response, connectorId, executionContext, version, cancellationToken);
        }
    }

    /// <summary>
    /// Any missing body or non-success status throws from HandleFailedRequest. Past that point, an
    /// Accepted reply with a Location is polled; otherwise the body holds the result.
    /// </summary>
    private async Task<IReadOnlyDictionary<string, Value>> HandleExecutionResponse(RemoteResponse response, IMaybe<ConnectorId> connectorId, IExecutionContext executionContext, EngineParserVersion engineParserVersion, CancellationToken cancellationToken)
    {
        if (!response.Content.TryGetValue(out var stream) || !response.IsSuccess)
        {
            await HandleFailedRequest(response.RemoteStatus, response.ResponseStatus, stream, cancellationToken);
        }

        if (response.RemoteStatus == RemoteStatusCode.Accepted && response.Location.TryGetValue(out var location))
        {
            return await HandleLocationResponse(location, connectorId, executionContext, engineParserVersion, cancellationToken);
        }

        return await ResolveResponse(stream, executionContext, engineParserVersion, cancellationToken);
    }

    /// <summary>
    /// Always throws. The reason comes from the error body when one can be read, and from the
    /// status codes otherwise.
    /// </summary>
    private static async Task HandleFailedRequest(RemoteStatusCode remoteStatusCode, ResponseStatusCode responseStatusCode, Stream? stream, CancellationToken cancellationToken)
    {
        var reason = await ReportedErrorReader.ReadFailureReason(stream, ReportedErrorSource.Connector, FallbackReason(remoteStatusCode, responseStatusCode), cancellationToken);

        throw new RemoteCallFailedException(reason, $"{remoteStatusCode} / {responseStatusCode}");
    }

    /// <summary>
    /// Picks the reason used when the body gives none. For example, 401 maps to SessionExpired and
    /// 404 to NotFound. Any other remote status maps to ServerError only when the response status
    /// is Errored, and to ServiceUnavailable otherwise.
    /// </summary>
    private static KnownReasonKind FallbackReason(RemoteStatusCode remoteStatusCode, ResponseStatusCode responseStatusCode)
        => remoteStatusCode switch
        {
            RemoteStatusCode.Unauthorized => KnownReasonKind.SessionExpired,
            RemoteStatusCode.Forbidden => KnownReasonKind.AccessDenied,
            RemoteStatusCode.NotFound => KnownReasonKind.NotFound,
            _ when responseStatusCode == ResponseStatusCode.Errored => KnownReasonKind.ServerError,
            _ => KnownReasonKind.ServiceUnavailable
        };

    /// <summary>
    /// Polls the location until a final response arrives. It then logs any trace and applies the
    /// same failure check and decoding as a direct reply.
    /// </summary>
    private async Task<IReadOnlyDictionary<string, Value>> HandleLocationResponse(RemoteEndpoint location, IMaybe<ConnectorId> connectorId, IExecutionContext executionContext, EngineParserVersion engineParserVersion, CancellationToken cancellationToken)
    {
        using var locationResponse = await FetchStartedExecution(location, cancellationToken);

        if (locationResponse.TraceReference.TryGetValue(out var treasureId) && connectorId.TryGetValue(out var localConnectorId))
        {
            await LogFromResponse(treasureId, localConnectorId, executionContext, cancellationToken);
        }

        if (!locationResponse.Content.TryGetValue(out var locationStream) || !locationResponse.IsSuccess)
        {
            await HandleFailedRequest(locationResponse.RemoteStatus, locationResponse.ResponseStatus, locationStream, cancellationToken);
        }

        return await ResolveResponse(locationStream, executionContext, engineParserVersion, cancellationToken);
    }

    /// <summary>
    /// The execution id header is always present. The trace header is added only when tracing was
    /// requested.
    /// </summary>
    private static List<KeyValuePair<string, string>> GetTaskHeaders(bool shouldTrace, ConnectorExecutionId connectorExecutionId)
    {
        var headers = new List<KeyValuePair<string, string>>
        {
            new(ExecutionIdHeader, connectorExecutionId.ToString())
        };

        if (shouldTrace)
        {
            headers.Add(new KeyValuePair<string, string>(XTraceHeader, "true"));
        }

        return headers;
    }

    /// <summary>
    /// Polling is used only when the caller has not cancelled, the body was at least started, and
    /// the failure did not come from local serialization. In every other case the original
    /// exception surfaces.
    /// </summary>
    private static bool ShouldReadStartedExecution(bool requestWasSent, Exception? serializationFailure, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return false;
        }

        if (!requestWasSent)
        {
            return false;
        }

        return serializationFailure is null;
    }

    /// <summary>
    /// Best effort. Trace fetch and parse failures become one error line in the app log and do not
    /// fail the task; cancellation still propagates.
    /// </summary>
    private async Task LogFromResponse(TreasureId treasureId, ConnectorId connectorId, IExecutionContext context, CancellationToken cancellation)
    {
        try
        {
            var binaryEndpoint = environmentRequests.GetBinary(connectorId, treasureId);
            // The binary endpoint's retry policy is removed, so a failing trace fetch is tried
            // once only.
            using var response = await remoteChannel.Get(binaryEndpoint with { Policy = binaryEndpoint.Policy.WithoutRetry() }, cancellation);
            if (response.Content.TryGetValue(out var content) && response.IsSuccess &&
                await JsonSerializer.DeserializeAsync(content, ClientCoreJsonContext.Default.TraceLogs, cancellation) is { } result)
            {
                // HTTP calls go to the HTTP log and script messages go to the user log. Each one
                // keeps its original timestamp, and a null list is treated as empty.
                foreach (var log in result.Calls ?? [])
                {
                    context.AppLogger.LogHttp(log.Request.TimeSent, JsonSerializer.Serialize(log, ClientCoreJsonContext.Default.HttpLog), "rest-connector-http");
                }

                foreach (var log in result.Logs ?? [])
                {
                    context.AppLogger.LogUser(log.TimeLogged, JsonSerializer.Serialize(new ScriptLog("External Script", log.Message), ClientCoreJsonContext.Default.ScriptLog), "rest-connector-trace");
                }
            }
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception e) when (e is RemoteCallFailedException or JsonException or NotSupportedException)
        {
            context.AppLogger.LogHttpError("FAILED TO RETRIEVE OR PARSE TRACE MESSAGE FROM AGENT", "rest-connector-http");
        }
    }

    private Task<RemoteResponse> FetchStartedExecution(RemoteEndpoint location, CancellationToken cancellationToken)
    {
        return FetchStartedExecution(location, 0, null, cancellationToken);
    }

    /// <summary>
    /// Recursive polling loop. Each round waits the configured delay for its attempt number, then
    /// waits for the foreground, then tries once. A failed try is kept as lastFailure for the final
    /// timeout message.
    /// </summary>
    private async Task<RemoteResponse> FetchStartedExecution(RemoteEndpoint location, int retryAttempt, RemoteCallFailedException? lastFailure, CancellationToken cancellationToken)
    {
        // Attempts run for retryAttempt 0 up to and including MaxAttempts. With MaxAttempts 3 that
        // means tries 0, 1, 2 and 3, and the call with 4 throws.
        if (retryAttempt > connectorRetryOptions.MaxAttempts)
        {
            var details = $"The started execution did not produce a response within {connectorRetryOptions.MaxAttempts} attempts.";
            if (lastFailure is not null)
            {
                details += Environment.NewLine + "Last polling failure: " + lastFailure.Details;
            }

            throw new RemoteCallFailedException(KnownReasonKind.Timeout, details, lastFailure);
        }

        await Task.Delay(connectorRetryOptions.GetTimeoutTime(retryAttempt), cancellationToken);

        if (!await foregroundWaiter.WaitForForeground(MaxForegroundWait, cancellationToken))
        {
            throw new RemoteCallFailedException(KnownReasonKind.Timeout, "The started execution could not finish processing due to not being in the foreground.");
        }

        try
        {
            if ((await TryFetchStarted(location, cancellationToken)).TryGetValue(out var localResponse))
            {
                return localResponse;
            }
        }
        catch (RemoteCallFailedException retryableFailure)
        {
            lastFailure = retryableFailure;
        }

        return await FetchStartedExecution(location, retryAttempt + 1, lastFailure, cancellationToken);
    }

    /// <summary>
    /// Returns a response only when polling should stop. Every other status is disposed and yields
    /// no response, so the caller tries again.
    /// </summary>
    private async Task<IMaybe<RemoteResponse>> TryFetchStarted(RemoteEndpoint location, CancellationToken cancellationToken)
    {
        var response = await remoteChannel.Get(location, cancellationToken);
        // Success means the execution finished and the response holds its result.
        if (response is { RemoteStatus: RemoteStatusCode.Success })
        {
            return response.ToMaybe();
        }

        // Unauthorized and NotFound will not change with more polling, so they are handed back and
        // the caller's failure check turns them into errors.
        if (response is { IsSuccess: false, RemoteStatus: RemoteStatusCode.Unauthorized or RemoteStatusCode.NotFound })
        {
            return response.ToMaybe();
        }

        response.Dispose();
        return Actually.No<RemoteResponse>();
    }

    /// <summary>
    /// A null stream yields an empty dictionary. Otherwise the body is buffered in full and decoded
    /// with the same engine parser version used for the request.
    /// </summary>
    private static async Task<IReadOnlyDictionary<string, Value>> ResolveResponse(Stream? stream, IExecutionContext executionContext, EngineParserVersion engineParserVersion, CancellationToken cancellationToken)
    {
        if (stream == null)
        {
            return ImmutableDictionary.Create<string, Value>();
        }

        var reader = Utf8ReaderFactory.CreateReader(DefaultDataDictionaryConverterFactory.Create<Value>(), new ClientDataReaderConverterFactory(executionContext.Treasurer), engineParserVersion);
        await using var buffer = await GetMemoryStreamAsync(stream, cancellationToken);
        if (buffer.TryGetBuffer(out var bytes))
        {
            // Reads from the current position to the end, so a memory stream handed over part-way
            // through is decoded from where it stands.
            return reader.Read(bytes.AsSpan((int)buffer.Position, (int)(buffer.Length - buffer.Position)));
        }

        throw new InvalidOperationException("Unable to access buffered connector response.");
    }

    private static async ValueTask<MemoryStream> GetMemoryStreamAsync(Stream stream, CancellationToken cancellationToken)
    {
        // A memory stream whose buffer can be exposed is reused without copying. Any other stream
        // is copied into a new one that is rewound to the start.
        if (stream is MemoryStream memoryStream && memoryStream.TryGetBuffer(out _))
        {
            return memoryStream;
        }

        var buffer = new MemoryStream();
        await stream.CopyToAsync(buffer, cancellationToken);
        buffer.Position = 0;
        return buffer;
    }

    /// <summary>
    /// Writes {"parameters":…} and, if present, "connectorId" followed by "connectorAuthorization"
    /// and "connectorConfigTimestamp". It then writes a "moduleVersions" object mapping each module
    /// id to its version.
    /// </summary>
    private static async Task WriteParametersToStream(Stream stream, IReadOnlyDictionary<string, Value> arguments, IMaybe<ConnectorId> connectorId, IDictionary<ModuleId, ModuleVersion>? moduleVersions, IMaybe<AuthenticationTokenState> externalConnectorAuth, IWriter<Value> writer, CancellationToken cancellationToken)
    {
        var jsonWriter = new Utf8JsonWriter(stream);
        jsonWriter.WriteStartObject();
        jsonWriter.WritePropertyName("parameters");
        await writer.WriteAsync(jsonWriter, arguments, cancellationToken);

        if (connectorId.TryGetValue(out var localConnectorId))
        {
            jsonWriter.WritePropertyName("connectorId");
            jsonWriter.WriteStringValue(localConnectorId.Value.ToString());

            // Authorization fields are written only alongside a connector id, since the token
            // state is resolved from that id.
            if (externalConnectorAuth.TryGetValue(out var auth))
            {
                jsonWriter.WritePropertyName("connectorAuthorization");
                jsonWriter.WriteStringValue(auth.AccessToken.Value);
                jsonWriter.WritePropertyName("connectorConfigTimestamp");
                jsonWriter.WriteNumberValue(auth.Contract.Timestamp);
            }
        }

        if (moduleVersions != null)
        {
            jsonWriter.WritePropertyName("moduleVersions");
            jsonWriter.WriteStartObject();
            foreach (var moduleVersion in moduleVersions)
            {
                jsonWriter.WritePropertyName(moduleVersion.Key.Value.ToString());
                jsonWriter.WriteStringValue(moduleVersion.Value.Value.ToString());
            }

            jsonWriter.WriteEndObject();
        }

        jsonWriter.WriteEndObject();
        // The JSON writer buffers its output, so without this flush the request body could be cut
        // short.
        await jsonWriter.FlushAsync(cancellationToken);
    }
}
