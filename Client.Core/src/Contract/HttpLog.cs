/*
 * One HTTP exchange's duration and request, with a response that may be missing.
 */
namespace Client.Core.Contract;

public record HttpLog(
    TimeSpan Duration,
    HttpRequestLog Request,
    HttpResponseLog? Response = null
    );
