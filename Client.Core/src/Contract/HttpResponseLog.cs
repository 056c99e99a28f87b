/*
 * Received HTTP response details: time, body, multi-valued headers, status code and reason phrase.
 */
namespace Client.Core.Contract;

public record HttpResponseLog(
    DateTimeOffset TimeReceived,
    string Body,
    List<KeyValuePair<string, List<string>>> Headers,
    int StatusCode,
    string ReasonPhrase
    );
