namespace Engine.Scripting2.Runtime.Lib.Logging;

/// <summary>
/// Where a script's traces go: the values it logs with Trace.log and its HTTP calls, each only while
/// enabled.
/// </summary>
public interface ITraceLogger
{
    bool LoggingTraceModuleEnabled { get; }
    ValueTask Log(Value message);
}
