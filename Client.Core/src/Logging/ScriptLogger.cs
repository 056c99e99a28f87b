/*
 * Records pairing an HTTP request and response log with its duration and source.
 */
namespace Client.Core.Logging;

public record ScriptHttpLog(
    TimeSpan Duration,
    ScriptHttpTraceRequestLog Request,
    ScriptHttpTraceResponseLog Response
);

public record ScriptHttpTraceLog(
    string Source,
    ScriptHttpLog Log
);
