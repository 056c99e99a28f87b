/*
 * A single log message with the time it was logged.
 */
namespace Client.Core.Contract;

public record UserLogs(
    DateTimeOffset TimeLogged,
    string Message
    );
