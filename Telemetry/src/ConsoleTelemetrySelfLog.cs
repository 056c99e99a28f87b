/*
 * Singleton self-log whose Report ignores every message it receives.
 */
namespace Telemetry;

public sealed class ConsoleTelemetrySelfLog : ITelemetrySelfLog
{
    public static readonly ConsoleTelemetrySelfLog Instance = new();
    private ConsoleTelemetrySelfLog() { }

    public void Report(string message)
    {
    }
}
