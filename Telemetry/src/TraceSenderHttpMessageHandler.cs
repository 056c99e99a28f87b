using System.Net;
using ElbeRix.Framework;

namespace Telemetry;

/// <summary>
/// The OTLP exporter's HTTP transport: instead of posting to a fixed collector, each export goes to
/// the session's current trace sender. The exporter sends synchronously, so the upload runs on the
/// background runner and is waited for there.
/// </summary>
internal sealed class TraceSenderHttpMessageHandler(IFlowTelemetrySessionReader reader, IBackgroundTaskRunner backgroundTaskRunner)
    : HttpMessageHandler
{
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // A sender that went away since the exporter checked means nowhere to send to.
        if (reader.TraceSender is not { } sender || request.Content is null)
            return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable) { RequestMessage = request };

        var payload = await request.Content.ReadAsByteArrayAsync(cancellationToken);
        var contentType = request.Content.Headers.ContentType?.ToString() ?? "application/x-protobuf";
        var delivered = await sender.Send(payload, contentType, cancellationToken);
        return new HttpResponseMessage(delivered ? HttpStatusCode.OK : HttpStatusCode.ServiceUnavailable) { RequestMessage = request };
    }

    protected override HttpResponseMessage Send(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        HttpResponseMessage? response = null;
        backgroundTaskRunner.RunInBackground(async () => response = await SendAsync(request, cancellationToken)).GetAwaiter().GetResult();
        return response!;
    }
}
