using Engine.Scripting2.Runtime.Lib.Logging;

namespace ElbeRix.Flow.Engine.Logging;

/// <summary>
/// The log of one app run: steps, user (script) messages and HTTP traces, each switched on or off.
/// </summary>
public interface IAppLogger
{
    bool IsLoggingHttp { get; }
    bool IsLoggingSteps { get; }
    bool IsLoggingUserMessage { get; }
    void DisableUserLogging();
    void DisableStepLogging();
    void DisableHttpLogging();
    void EnableUserLogging();
    void EnableStepLogging();
    void EnableHttpLogging();
    ITraceLogger GetTraceLogger(string? scriptName);
    void LogStep(string message, string messageType);
    ValueTask LogUser(Func<ValueTask<(string message, string messageType)>> logFunc);
    void LogUser(DateTimeOffset time, string message, string messageType);
    void LogHttp(DateTimeOffset time, string message, string messageType);
    ValueTask LogHttp(Func<ValueTask<(DateTimeOffset time, string message, string messageType)>> logFunc);
    void LogHttpError(string message, string messageType);
    IReadOnlyList<Log> GetLogs();
    void ClearLogs();
}
