/*
 * Details of a sent HTTP request; each header name maps to a list of values.
 */
namespace Client.Core.Contract;

public record HttpRequestLog(
    DateTimeOffset TimeSent,
    string Method,
    string Body,
    List<KeyValuePair<string, List<string>>> Headers,
    string Url
    );
