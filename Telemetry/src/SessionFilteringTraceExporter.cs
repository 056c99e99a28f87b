/*
 * OTLP exporter over HTTP protobuf that sends through the supplied HttpClient. A batch is exported
 * only when the session has a trace sender and the organization provider allows the current
 * organization. Within the batch, only spans tagged with that organization are kept, and the
 * number dropped is reported to the self-log. Export returns Success in every path, so the batch
 * processor never sees a failure; failures and exceptions go to the self-log instead. The exporter
 * disposes its HttpClient when it is disposed.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using OpenTelemetry;
using OpenTelemetry.Exporter;

namespace Telemetry;

/// <summary>
/// Exports spans to the platform OTLP endpoint, selected by the session through the trace sender.
/// </summary>
internal class SessionFilteringTraceExporter : OtlpTraceExporter
{
    private readonly IFlowTelemetrySessionReader _reader;
    private readonly HttpClient _httpClient;
    private readonly ITelemetryOrganizationProvider _organizationProvider;
    private readonly ITelemetrySelfLog _selfLog;

    internal SessionFilteringTraceExporter(IFlowTelemetrySessionReader reader, HttpClient httpClient,
        ITelemetryOrganizationProvider organizationProvider, ITelemetrySelfLog? selfLog = null) : base(new()
    {
        Protocol = OtlpExportProtocol.HttpProtobuf,
        ExportProcessorType = ExportProcessorType.Batch,
        HttpClientFactory = () => httpClient
    })
    {
        _reader = reader;
        _httpClient = httpClient;
        _organizationProvider = organizationProvider;
        _selfLog = selfLog ?? TelemetrySelfLog.Default;
    }

    public override ExportResult Export(in Batch<Activity> batch)
    {
        // The organization is read once, so the allow check and the span filter use the same value
        // even if the session changes meanwhile.
        var organization = _reader.OrganizationId;
        // Returning Success here discards the whole batch; it is not retried later.
        if (_reader.TraceSender == null || !_organizationProvider.IsAllowed(organization))
            return ExportResult.Success;
        var spans = SpansOf(in batch, organization);
        if (spans.Count == 0)
            return ExportResult.Success;

        // Copies the kept spans into an array-backed batch for the base exporter.
        var filtered = new Batch<Activity>([.. spans], spans.Count);
        ExportTo(in filtered);
        return ExportResult.Success;
    }

    private List<Activity> SpansOf(in Batch<Activity> batch, string? organization)
    {
        var spans = new List<Activity>();
        var dropped = 0;
        foreach (var activity in batch)
        {
            // A tag value that is not a string counts as null. When the current organization is
            // null, only spans without an organization tag pass; with "a" current, a span tagged
            // "b" is dropped.
            if (activity.GetTagItem(FlowTelemetryBuilder.OrganizationIdTagName) as string != organization)
            {
                dropped++;
                continue;
            }
            spans.Add(activity);
        }
        if (dropped > 0)
            _selfLog.Report($"Dropping {dropped} span(s) that do not belong to the current organization.");
        return spans;
    }

    private void ExportTo(in Batch<Activity> batch)
    {
        try
        {
            // Goes through the virtual hook, which by default calls the base OTLP export.
            if (ExportFilteredBatch(in batch) == ExportResult.Failure)
                _selfLog.Report("Failed to export spans.");
        }
        catch (System.Exception ex)
        {
            _selfLog.Report($"Failed to export spans ({ex.Message}).");
        }
    }

    /// <summary>
    /// Exports the filtered batch through the base OTLP exporter.
    /// </summary>
    protected virtual ExportResult ExportFilteredBatch(in Batch<Activity> batch) => base.Export(in batch);

    protected override void Dispose(bool disposing)
    {
        try
        {
            if (disposing)
            {
                // Shutdown runs before base disposal. The finally block disposes the HttpClient
                // even if either step throws.
                Shutdown();
            }
            base.Dispose(disposing);
        }
        finally
        {
            if (disposing)
            {
                _httpClient.Dispose();
            }
        }
    }
}
