/*
 * Downloads one binary for a connector through the remote channel and copies its body into the
 * vault. Channel call failures and unsuccessful replies both become OperationFailedException
 * tagged DownloadFile. The response is disposed only after the vault write has finished.
 */
using Client.Core.Failures;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Core.Storage;
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core.Network;

public class TreasureDownloadService: ITreasureDownloadService {
    private readonly IRemoteChannel _remoteChannel;
    private readonly IEnvironmentRequests _environmentRequests;

    public TreasureDownloadService(IRemoteChannel remoteChannel, IEnvironmentRequests environmentRequests) {
        _remoteChannel = remoteChannel;
        _environmentRequests = environmentRequests;
    }

    public async Task DownloadTreasure(ConnectorId connectorId, TreasureId treasureId, ITreasureVault treasureVault, CancellationToken cancellationToken) {
        RemoteResponse remoteResponse;
        try {
            remoteResponse = await _remoteChannel.Get(_environmentRequests.GetBinary(connectorId, treasureId), cancellationToken);
        }
        catch (RemoteCallFailedException e) {
            throw new OperationFailedException(e.For(OperationKind.DownloadFile));
        }
        using var response = remoteResponse;
        // A failed reply, a status other than Success (202 among them), or a missing body fails the
        // download and leaves nothing written to the vault.
        if (!response.IsSuccess || response.RemoteStatus != RemoteStatusCode.Success || !response.Content.TryGetValue(out var stream)) {
            throw new OperationFailedException(response.ToOperationFailure(OperationKind.DownloadFile));
        }
        // The vault's writer callback copies and flushes the response stream, so that stream must
        // stay open until WriteTreasure completes, which the using declaration above ensures.
        await treasureVault.WriteTreasure(treasureId, async writer => {
            await stream.CopyToAsync(writer, cancellationToken);
            await writer.FlushAsync(cancellationToken);
        });
    }
}
