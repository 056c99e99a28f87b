/*
 * Messages for kinds of failure, such as access denied, offline, session expired or timeout, and
 * one for unexpected failures.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;

public interface IFailureStrings : IStrings
{
    string AccessDenied { get; }
    string Cancelled { get; }
    string ClientUpdateRequired { get; }
    string NotFound { get; }
    string Offline { get; }
    string ServerError { get; }
    string SessionExpired { get; }
    string Timeout { get; }
    string Unexpected { get; }
}
