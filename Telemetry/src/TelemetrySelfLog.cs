/*
 * Self-log used when none is passed: the null self-log, which discards messages.
 */
namespace Telemetry;

public static class TelemetrySelfLog
{
    public static ITelemetrySelfLog Default { get; } = NullTelemetrySelfLog.Instance;
}
