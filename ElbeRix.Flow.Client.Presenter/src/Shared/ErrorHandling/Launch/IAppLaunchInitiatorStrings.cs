/*
 * App launch texts as an IStrings interface with no members of its own.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling.Launch;

public interface IAppLaunchInitiatorStrings : IStrings
{
}
