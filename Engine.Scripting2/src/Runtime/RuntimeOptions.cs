using Engine.Scripting2.Runtime.Lib.Logging;

namespace Engine.Scripting2.Runtime;

/// <summary>
/// Settings of one script run; without a trace logger Trace.log writes nothing.
/// </summary>
public sealed record RuntimeOptions(ITraceLogger? TraceLogger = null);
