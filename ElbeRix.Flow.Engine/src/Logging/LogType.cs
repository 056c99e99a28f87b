/*
 * Which log an entry belongs to: steps, user, HTTP or HTTP errors.
 */
namespace ElbeRix.Flow.Engine.Logging;

public enum LogType
{
    Step,
    User,
    Http,
    HttpError,
}
