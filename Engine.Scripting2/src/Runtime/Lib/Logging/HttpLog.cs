/*
 * One logged HTTP call: how long it took, plus its request and response.
 */
namespace Engine.Scripting2.Runtime.Lib.Logging;

public sealed record HttpLog(TimeSpan Duration, HttpRequestLog Request, HttpResponseLog Response);
