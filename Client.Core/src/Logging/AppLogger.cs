/*
 * Filters every log call against three trace flags (HTTP, user, steps) and forwards accepted
 * entries to an ExecutionLogger it owns, which stores them. The constructor turns on all three
 * flags or none. Each Enable/Disable method then sets or clears a single flag, so calls can come
 * in any order and repeating one changes nothing. The deferred LogUser and LogHttp overloads await
 * their function only when the matching flag is set, so the message is never built while that
 * trace kind is off. GetLogs and ClearLogs pass straight through without checking any flag.
 */
using System.Collections.Concurrent;
using Client.Core.Login;
using ElbeRix.Flow.Engine.Logging;
using Telemetry;

namespace Client.Core.Logging;

public class AppLogger : IAppLogger
{
    /// <summary>
    /// Each value is a distinct power of two so several can be combined in one field; None (0)
    /// means nothing is captured.
    /// </summary>
    [Flags]
    private enum TraceCaptureStatus
    {
        None = 0,
        TraceHttp = 1,
        TraceUser = 2,
        TraceSteps = 4,
    }
    
    /// <summary>
    /// Current set of enabled trace kinds, read by every log method and changed by the
    /// Enable/Disable methods.
    /// </summary>
    private TraceCaptureStatus _captureTraces;
    private readonly ExecutionLogger _executionLogger;
    public AppLogger(bool traceAllTypes, TimeProvider timeProvider)
    {
        _executionLogger = new ExecutionLogger(timeProvider);
        _captureTraces = traceAllTypes
            ? TraceCaptureStatus.TraceHttp | TraceCaptureStatus.TraceUser | TraceCaptureStatus.TraceSteps
            : TraceCaptureStatus.None;
    }

    public bool IsLoggingHttp => _captureTraces.HasFlag(TraceCaptureStatus.TraceHttp);
    public bool IsLoggingSteps => _captureTraces.HasFlag(TraceCaptureStatus.TraceSteps);
    public bool IsLoggingUserMessage => _captureTraces.HasFlag(TraceCaptureStatus.TraceUser);

    public void DisableUserLogging()
    {
        // ANDing with the complement clears only the user bit; for example, all flags (1|2|4 = 7)
        // becomes 7 & ~2 = 5, leaving HTTP and steps on.
        _captureTraces &= ~TraceCaptureStatus.TraceUser;
    }

    public void DisableStepLogging()
    {
        _captureTraces &= ~TraceCaptureStatus.TraceSteps;
    }

    public void DisableHttpLogging()
    {
        _captureTraces &= ~TraceCaptureStatus.TraceHttp;
    }

    public void EnableUserLogging()
    {
        // ORing sets the bit whatever its current state, so enabling an already enabled kind
        // leaves the value unchanged.
        _captureTraces |= TraceCaptureStatus.TraceUser;
    }

    public void EnableStepLogging()
    {
        _captureTraces |= TraceCaptureStatus.TraceSteps;
    }

    public void EnableHttpLogging()
    {
        _captureTraces |= TraceCaptureStatus.TraceHttp;
    }

    /// <summary>
    /// A null script name is replaced by an empty string before this logger is handed to the script
    /// logger.
    /// </summary>
    public Engine.Scripting2.Runtime.Lib.Logging.ITraceLogger GetTraceLogger(string? scriptName)
    {
        return new ScriptLogger(this, scriptName ?? "");
    }

    public void LogStep(string message, string messageType)
    {
        if (_captureTraces.HasFlag(TraceCaptureStatus.TraceSteps))
        {
            _executionLogger.LogStep(message, messageType);
        }
    }

    /// <summary>
    /// logFunc is neither invoked nor awaited when user tracing is off.
    /// </summary>
    public async ValueTask LogUser(Func<ValueTask<(string message, string messageType)>> logFunc)
    {
        if (_captureTraces.HasFlag(TraceCaptureStatus.TraceUser))
        {
            await _executionLogger.LogUser(logFunc);
        }
    }

    public void LogUser(DateTimeOffset time, string message, string messageType)
    {
        if (_captureTraces.HasFlag(TraceCaptureStatus.TraceUser))
        {
            _executionLogger.LogUser(time, message, messageType);
        }
    }

    public void LogHttp(DateTimeOffset time, string message, string messageType)
    {
        if (_captureTraces.HasFlag(TraceCaptureStatus.TraceHttp))
        {
            _executionLogger.LogHttp(time, message, messageType);
        }
    }

    public async ValueTask LogHttp(Func<ValueTask<(DateTimeOffset time, string message, string messageType)>> logFunc)
    {
        if (_captureTraces.HasFlag(TraceCaptureStatus.TraceHttp))
        {
            await _executionLogger.LogHttp(logFunc);
        }
    }

    /// <summary>
    /// HTTP errors use the same TraceHttp flag as ordinary HTTP entries, so disabling HTTP logging
    /// suppresses both.
    /// </summary>
    public void LogHttpError(string message, string messageType)
    {
        if (_captureTraces.HasFlag(TraceCaptureStatus.TraceHttp))
        {
            _executionLogger.LogHttpError(message, messageType);
        }
    }
    
    /// <summary>
    /// Reading and clearing ignore the flags, so entries captured before a kind was disabled can
    /// still be read.
    /// </summary>
    public IReadOnlyList<Log> GetLogs() => _executionLogger.GetLogs();
    public void ClearLogs() => _executionLogger.ClearLogs();
    
    
}
