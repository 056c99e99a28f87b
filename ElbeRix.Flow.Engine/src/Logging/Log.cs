/*
 * One log entry: its time, text, message type and kind of log.
 */
namespace ElbeRix.Flow.Engine.Logging;

public sealed record Log(DateTimeOffset Time, string Message, string MessageType, LogType Type);
