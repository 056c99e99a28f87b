/*
 * The sent side of a logged HTTP call; the body may be null, and each header name keeps its list
 * of values.
 */
namespace Engine.Scripting2.Runtime.Lib.Logging;

public sealed record HttpRequestLog(DateTimeOffset TimeSent, string Method, string? Body, List<KeyValuePair<string, List<string>>> Headers, string Url);
