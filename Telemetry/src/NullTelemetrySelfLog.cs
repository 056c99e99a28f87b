/*
 * Singleton self-log that discards every message it is given.
 */
namespace Telemetry;

public sealed class NullTelemetrySelfLog : ITelemetrySelfLog
{
    public static readonly NullTelemetrySelfLog Instance = new();
    private NullTelemetrySelfLog() { }

    public void Report(string message)
    {
    }
}
