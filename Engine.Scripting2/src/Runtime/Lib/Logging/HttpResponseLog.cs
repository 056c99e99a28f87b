/*
 * The received side of a logged HTTP call, with status code, reason phrase, headers and a body
 * that may be null.
 */
namespace Engine.Scripting2.Runtime.Lib.Logging;

public sealed record HttpResponseLog(DateTimeOffset TimeReceived, string? Body, List<KeyValuePair<string, List<string>>> Headers, int StatusCode, string ReasonPhrase);
