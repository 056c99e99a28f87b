/*
 * Collects log entries in a thread-safe bag, tagging each with a LogType, and returns them as a
 * time-sorted list. Step and HTTP-error entries are stamped with the local time from the injected
 * TimeProvider. User and HTTP entries can take a time from the caller. The deferred HTTP overload
 * uses the time its function returns.
 */
using System.Collections.Concurrent;
using ElbeRix.Flow.Engine.Logging;

namespace Client.Core.Logging;

public class ExecutionLogger : IExecutionLogger
{
    private readonly TimeProvider _timeProvider;
    /// <summary>
    /// The bag keeps no insertion order, which is why GetLogs sorts by time.
    /// </summary>
    private ConcurrentBag<Log> Logs { get; } = new();

    public ExecutionLogger(TimeProvider timeProvider)
    {
        _timeProvider = timeProvider;
    }

    public void LogStep(string message, string messageType)
    {
        Logs.Add(new Log(
            _timeProvider.GetLocalNow(),
            message,
            messageType,
            LogType.Step
        ));

    }

    public async ValueTask LogUser(Func<ValueTask<(string message, string messageType)>> logFunc)
    {
        // The time is read after the await, so it records when the message was produced, not when
        // LogUser was called.
        var (message, messageType) = await logFunc();
        LogUser(_timeProvider.GetLocalNow(), message, messageType);
    }

    public void LogUser(DateTimeOffset time, string message, string messageType)
    {
        Logs.Add(new Log(
            time,
            message,
            messageType,
            LogType.User
        ));
    }

    public void LogHttp(DateTimeOffset time, string message, string messageType)
    {
        Logs.Add(new Log(
            time,
            message,
            messageType,
            LogType.Http
        ));
    }

    public async ValueTask LogHttp(Func<ValueTask<(DateTimeOffset Time, string Message, string MessageType)>> logFunc)
    {
        var (time, message, messageType) = await logFunc();

        Logs.Add(new Log(
            time,
            message,
            messageType,
            LogType.Http
        ));
    }

    public void LogHttpError(string message, string messageType)
    {
        Logs.Add(new Log(
            _timeProvider.GetLocalNow(),
            message,
            messageType,
            LogType.HttpError
        ));
    }

    /// <summary>
    /// Builds a new list on each call, so entries added later do not appear in it. OrderBy is
    /// stable, but entries with equal times keep the bag's enumeration order, which is unspecified.
    /// </summary>
    public IReadOnlyList<Log> GetLogs()
    {
        return Logs
            .OrderBy(l => l.Time)
            .ToList();
    }

    public void ClearLogs() => Logs.Clear();
}
