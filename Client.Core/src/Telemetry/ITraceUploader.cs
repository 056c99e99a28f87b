/*
 * Uploads a raw byte trace payload with a content type and returns a delivery result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Client.Core.Telemetry;

public interface ITraceUploader
{
    ValueTask<TraceDeliveryResult> Upload(ReadOnlyMemory<byte> payload, string contentType, CancellationToken cancellationToken);
}
