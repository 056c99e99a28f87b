/*
 * Uploads a binary held on the device for a connector and records the server's blob reply in the
 * vault's remote cache. It skips the upload when a cached entry stays valid beyond the margin,
 * requires the binary to still exist locally, and streams it as the request body. The JSON reply
 * is then checked for non-null content, a non-empty id and an expiry still in the future before
 * being stored. After the local existence check, failures are raised as OperationFailedException
 * tagged UploadFile.
 */
using System.Net.Http.Json;
using System.Text.Json;
using Client.Core.Contract;
using Client.Core.Failures;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Core.Storage;
using Client.Glossary;
using ElbeRix.Flow.Engine.Runtime.Data;
using ElbeRix.Framework.Util;

namespace Client.Core.Network;

public class TreasureUploaderService: ITreasureUploaderService {
    /// <summary>
    /// Ten minutes; cached entries expiring sooner than this are treated as absent and uploaded
    /// again.
    /// </summary>
    private static readonly TimeSpan RemoteCacheExpiryMargin = TimeSpan.FromSeconds(600);
    
    private readonly IRemoteChannel _remoteChannel;
    private readonly IEnvironmentRequests _environmentRequests;
    private readonly TimeProvider _timeProvider;

    public TreasureUploaderService(IRemoteChannel remoteChannel, IEnvironmentRequests environmentRequests, TimeProvider timeProvider) {
        _remoteChannel = remoteChannel;
        _environmentRequests = environmentRequests;
        _timeProvider = timeProvider;
    }

    public async Task UploadTreasure(ConnectorId connectorId, TreasureId treasureId, IReadonlyTreasurer readonlyTreasurer, ITreasureVault vault, CancellationToken cancellationToken) {
        if (ExistsInRemoteCache(vault, connectorId, treasureId)) {
            return;
        }

        if (!await readonlyTreasurer.ContainsTreasure(new Treasure(treasureId))) {
            // A missing local binary surfaces as FileNotFoundException, not as an operation
            // failure.
            throw new FileNotFoundException("The binary file is no longer available on this device and could not be uploaded.");
        }

        RemoteResponse remoteResponse;
        try {
            remoteResponse = await _remoteChannel.Post(_environmentRequests.PutBinary(connectorId, treasureId), async httpStream => {
                // The file is opened inside the body callback, so it is read only while the
                // channel writes the request and is closed when the copy ends.
                await using var stream = await readonlyTreasurer.OpenTreasure(new Treasure(treasureId));
                await stream.CopyToAsync(httpStream, cancellationToken);
            }, cancellationToken: cancellationToken);
        }
        catch (RemoteCallFailedException e) {
            throw new OperationFailedException(e.For(OperationKind.UploadFile));
        }
        using var response = remoteResponse;
        
        if (!response.IsSuccess) {
            // The error reply is read into failure details attributed to the server.
            var details = await response.ToRemoteCallFailedException(ReportedErrorSource.Server, cancellationToken);
            throw new OperationFailedException(details.For(OperationKind.UploadFile));
        }

        if (!response.Content.TryGetValue(out var responseStream)) {
            throw InvalidResponse("Missing response body.");
        }

        var blob = await ReadBlob(responseStream, cancellationToken);
        if (blob is null) {
            throw InvalidResponse("Response body is null.");
        }

        if (blob.BlobId == Guid.Empty) {
            throw InvalidResponse("Missing blob ID.");
        }

        // Only an expiry at or before local now is rejected, so a blob with under ten minutes left
        // is stored but will not satisfy the cache check on the next call.
        if (blob.ExpirationDate <= _timeProvider.GetLocalNow()) {
            throw InvalidResponse("Blob has expired.");
        }

        await vault.PutRemoteCache(connectorId, blob.ToBlob());
    }
    
    /// <summary>
    /// Only JsonException is translated; I/O errors and cancellation propagate unchanged.
    /// </summary>
    private static async Task<BlobDto?> ReadBlob(Stream responseStream, CancellationToken cancellationToken) {
        try {
            return await JsonSerializer.DeserializeAsync(responseStream, ClientCoreJsonContext.Default.BlobDto, cancellationToken);
        }
        catch (JsonException e) {
            throw InvalidResponse(e.ToFailureDetailsText());
        }
    }

    private static OperationFailedException InvalidResponse(string details) => new(new OperationFailure(new OperationContext.Named(OperationKind.UploadFile), new FailureReason.Known(KnownReasonKind.InvalidResponse), $"Response of uploaded binary is invalid. {details}"));

    /// <summary>
    /// Example: expiry 12:15 and now 12:00 gives 12:05 &gt; 12:00, so the upload is skipped; expiry
    /// 12:08 gives 11:58, so it uploads. No cached entry gives false.
    /// </summary>
    private bool ExistsInRemoteCache(ITreasureVault vault, ConnectorId connectorId, TreasureId treasureId) {
        return vault
            .GetRemoteCacheExpiration(connectorId, treasureId)
            .SelectOrFalse(expirationTime=>expirationTime - RemoteCacheExpiryMargin > _timeProvider.GetLocalNow());
    }
}
