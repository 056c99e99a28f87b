/*
 * The failure texts of IFailureStrings, each read fresh through Translations with a "Failure." key
 * and English text. FailureMessageFactory picks one of them by the failure's reason.
 */
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;

public sealed class FailureStrings(Translations translations) : IFailureStrings
{
    public string AccessDenied => translations.Translate("Failure.AccessDenied", "You have no access to this.");
    public string Cancelled => translations.Translate("Failure.Cancelled", "The operation was cancelled.");
    public string ClientUpdateRequired => translations.Translate("Failure.ClientUpdateRequired", "This client is out of date. Please update it.");
    public string NotFound => translations.Translate("Failure.NotFound", "What you asked for was not found.");
    /// <summary>
    /// Shown for five reason kinds in FailureMessageFactory: offline, server unreachable,
    /// connection interrupted, host not found and connectivity timeout.
    /// </summary>
    public string Offline => translations.Translate("Failure.Offline", "The server cannot be reached. Check your connection and try again.");
    /// <summary>
    /// The factory's fallback for any known reason kind it does not name.
    /// </summary>
    public string ServerError => translations.Translate("Failure.ServerError", "The server could not handle the request. Try again later.");
    public string SessionExpired => translations.Translate("Failure.SessionExpired", "Your session has ended. Please sign in again.");
    public string Timeout => translations.Translate("Failure.Timeout", "The server took too long to answer. Try again.");
    /// <summary>
    /// Used when the failure's reason is none of the cases the factory names.
    /// </summary>
    public string Unexpected => translations.Translate("Failure.Unexpected", "Something went wrong.");
}
