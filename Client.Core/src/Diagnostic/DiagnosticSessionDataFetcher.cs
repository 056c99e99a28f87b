/*
 * Loads a diagnostic session's data from the cloud and returns it, or returns an OperationFailure
 * tagged with LoadDiagnosticSession instead of throwing. Fetch takes a token from the shared
 * cancellation state and sends the GET request. It then streams the JSON body into a DTO and maps
 * the DTO onto DiagnosticSessionData. An unsuccessful response, missing content, unreadable JSON
 * and failed conversion each become a failure. Remote-call exceptions, cancellation and anything
 * else are caught and mapped as well.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

using Client.Core.Contract;
using Client.Core.Failures;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Glossary;

using Engine.Scripting2.Parsing;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Typing;

using ElbeRix.Framework;
using ElbeRix.Framework.Util;

namespace Client.Core.Diagnostic;

public class DiagnosticSessionDataFetcher : IDiagnosticSessionDataFetcher {
    private readonly IRemoteChannel _channel;
    private readonly ICloudRequests _cloudRequests;
    private readonly ICancellationStateQuerist _cancellationState;

    public DiagnosticSessionDataFetcher(IRemoteChannel channel, ICloudRequests cloudRequests, ICancellationStateQuerist cancellationState) {
        _channel = channel;
        _cloudRequests = cloudRequests;
        _cancellationState = cancellationState;
    }

    public async Task<Result<DiagnosticSessionData, OperationFailure>> Fetch(DiagnosticSessionId sessionId) {
        try {
            var cancellationToken = _cancellationState.GetToken();
            // Throwing here lands in the OperationCanceledException handler, so an
            // already-cancelled state yields a Cancelled failure without sending a request.
            cancellationToken.ThrowIfCancellationRequested();

            // The response is disposed only when the try block exits, so its content stream stays
            // open while ReadSession reads it.
            using var response = await _channel.Get(_cloudRequests.DiagnosticSessionData(sessionId), cancellationToken);

            if (!response.IsSuccess)
                return response.ToOperationFailure(OperationKind.LoadDiagnosticSession);

            if (!response.Content.TryGetValue(out var stream))
                return Invalid();

            var dto = await ReadSession(stream, cancellationToken);
            // Null covers both malformed JSON and a body that is literally JSON null.
            if (dto is null)
                return Invalid();

            // The conversion exception is passed on so that its details text replaces the generic
            // message.
            if (!TryConvert(dto, out var data, out var exception))
                return Invalid(exception);

            return data;
        } catch (RemoteCallFailedException e) {
            return e.For(OperationKind.LoadDiagnosticSession);
        } catch (OperationCanceledException e) {
            return new OperationFailure(
                new OperationContext.Named(OperationKind.LoadDiagnosticSession),
                new FailureReason.Known(KnownReasonKind.Cancelled),
                e.ToFailureDetailsText());
        } catch (Exception e) {
            return new OperationFailure(
                new OperationContext.Named(OperationKind.LoadDiagnosticSession),
                new FailureReason.Unexpected(e),
                e.ToFailureDetailsText());
        }
    }

    /// <summary>
    /// Deserializes with the source-generated ClientCoreJsonContext metadata. Only JsonException
    /// and NotSupportedException become null; every other exception propagates to Fetch.
    /// </summary>
    private static async Task<DiagnosticSessionDto?> ReadSession(Stream stream, CancellationToken cancellationToken) {
        try {
            return await JsonSerializer.DeserializeAsync(stream, ClientCoreJsonContext.Default.DiagnosticSessionDto, cancellationToken);
        } catch (Exception e) when (e is JsonException or NotSupportedException) {
            return null;
        }
    }

    /// <summary>
    /// The fixed message is used only when no exception is supplied.
    /// </summary>
    private static OperationFailure Invalid(Exception? exception = null) =>
        new(
            new OperationContext.Named(OperationKind.LoadDiagnosticSession),
            new FailureReason.Known(KnownReasonKind.InvalidResponse),
            exception?.ToFailureDetailsText() ?? "Diagnostic session data could not be read.");

    /// <summary>
    /// Returns false with the caught exception whenever any step throws. That includes
    /// start-parameter parsing or type checking, and a null nested DTO such as Presentation or
    /// Breakpoints.
    /// </summary>
    private static bool TryConvert(
        DiagnosticSessionDto dto,
        [NotNullWhen(true)] out DiagnosticSessionData? data,
        out Exception? exception) {
        data = null;
        exception = null;

        try {
            var hasStartParameters = false;

            // Inbox sessions skip type checking, so HasStartParameters stays false whatever the
            // expression says.
            if (!dto.IsInbox) {
                var startParameterType = TypeChecker.Check(
                    ExpressionParser.Instance.ParseType(dto.StartParameterExpression),
                    null).Type;

                // A record type with no members gives false, a record with members gives true, and
                // any non-record type counts as having start parameters.
                hasStartParameters = !startParameterType.IsRecord(out var record) || record.Members.Any();
            }

            // Of each asset entry, only the Version is kept.
            var assetVersions = dto.AssetVersions
                .ToDictionary(static pair => new AppId(pair.Key), static x => new AppVersion(x.Value.Version));

            data = new DiagnosticSessionData(
                new OrganizationId(dto.OrganizationId),
                new AppId(dto.Id),
                new AppVersion(dto.VersionId),
                new ApplicationPackageId(dto.PackageId),
                assetVersions,
                hasStartParameters,
                dto.StartParameterExpression,
                dto.IsInbox,
                dto.IsComponent,
                dto.HasSuitcases,
                new DiagnosticPresentation(
                    dto.Presentation.Title,
                    dto.Presentation.Icon,
                    dto.Presentation.Color,
                    dto.Presentation.SavedByUser,
                    dto.Presentation.SavedAt,
                    dto.Presentation.BasedOnVersion),
            dto.Breakpoints
                .Select(static x => new StepInfo(new StepId(x.StepId)))
                .ToList());

            return true;
        } catch (Exception e) {
            exception = e;
            return false;
        }
    }
}
