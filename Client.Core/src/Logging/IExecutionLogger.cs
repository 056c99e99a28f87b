/*
 * Collects an execution's step, user and HTTP log entries, given either directly or through async
 * functions that produce the entry, and exposes the gathered logs for reading and clearing.
 */
using ElbeRix.Flow.Engine.Logging;

namespace Client.Core.Logging;

public interface IExecutionLogger
{
    void LogStep(string message, string messageType);
    ValueTask LogUser(Func<ValueTask<(string message, string messageType)>> logFunc);
    void LogUser(DateTimeOffset time, string message, string messageType);
    void LogHttp(DateTimeOffset time, string message, string messageType);
    ValueTask LogHttp(Func<ValueTask<(DateTimeOffset Time, string Message, string MessageType)>> logFunc);
    void LogHttpError(string message, string messageType);
    IReadOnlyList<Log> GetLogs();
    void ClearLogs();
}
