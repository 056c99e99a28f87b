namespace Telemetry;

/// <summary>
/// Where the telemetry pipeline reports its own trouble, such as spans it dropped or failed to export.
/// </summary>
public interface ITelemetrySelfLog
{
    void Report(string message);
}
