/*
 * Adapts script trace logging to the app logger by turning script messages and HTTP exchanges into
 * JSON log entries. Log wraps a script value in a ScriptLog under the "flowscript-user-log"
 * category. LogHttp maps the runtime's HttpLog into a ScriptHttpLog with request and response
 * trace records, then serializes it as a ScriptHttpTraceLog under "flowscript-client-http". Both
 * pass the logger a delegate, so message building and serialization happen only when the logger
 * invokes it.
 */
using Engine.Scripting2.Runtime.Lib.Logging;

namespace Client.Core.Logging;

public record ScriptHttpTraceRequestLog(
    DateTimeOffset TimeSent,
    string Method,
    string? Body,
    List<KeyValuePair<string, List<string>>> Headers,
    string Url
);

public record ScriptHttpTraceResponseLog(
    DateTimeOffset TimeReceived,
    string? Body,
    List<KeyValuePair<string, List<string>>> Headers,
    int StatusCode,
    string ReasonPhrase
);

public record ScriptLog(
    string Source,
    string Message
);

public class ScriptLogger(ElbeRix.Flow.Engine.Logging.IAppLogger logger, string scriptName) : ITraceLogger
{
    public async ValueTask Log(Engine.Scripting2.Runtime.Value message)
    {
        await logger.LogUser(() => GetMessage(message));
    }

    public async ValueTask LogHttp(Func<ValueTask<HttpLog>> getMessage)
    {
        await logger.LogHttp(() => GetMessage(getMessage));
    }

    /// <summary>
    /// Both flags read straight from the app logger's settings.
    /// </summary>
    public bool LoggingHttpEnabled => logger.IsLoggingHttp;
    public bool LoggingTraceModuleEnabled => logger.IsLoggingUserMessage;

    /// <summary>
    /// The entry is dated by the request's send time, not by when the response arrived.
    /// </summary>
    private async ValueTask<(DateTimeOffset Date, string? Message, string LogCategory)> GetMessage(Func<ValueTask<HttpLog>> logMessage)
    {
        var message = await logMessage();
        return (
            message.Request.TimeSent,
            System.Text.Json.JsonSerializer.Serialize(new ScriptHttpTraceLog(scriptName, Map(message)), ClientCoreJsonContext.Default.ScriptHttpTraceLog),
            "flowscript-client-http");
    }

    private async ValueTask<(string? Message, string LogCategory)> GetMessage(Engine.Scripting2.Runtime.Value message)
    {
        // Text values are logged as they are; other values use their printed expression, or an
        // empty string when that yields nothing.
        string? text = default;
        return (
            System.Text.Json.JsonSerializer.Serialize(new ScriptLog(scriptName, message.IsText(out text) ? text : (await message.ToPrintedExpression()).Otherwise(""))
                , ClientCoreJsonContext.Default.ScriptLog),
            "flowscript-user-log");
    }

    /// <summary>
    /// These overloads copy the runtime log fields one to one into the serializable trace records.
    /// </summary>
    private static ScriptHttpLog Map(HttpLog log)
    {
        return new ScriptHttpLog(
            log.Duration,
            Map(log.Request),
            Map(log.Response));
    }

    private static ScriptHttpTraceRequestLog Map(HttpRequestLog log)
    {
        return new ScriptHttpTraceRequestLog(
            log.TimeSent,
            log.Method,
            log.Body,
            log.Headers,
            log.Url);
    }

    private static ScriptHttpTraceResponseLog Map(HttpResponseLog log)
    {
        return new ScriptHttpTraceResponseLog(
            log.TimeReceived,
            log.Body,
            log.Headers,
            log.StatusCode,
            log.ReasonPhrase);
    }
}
