/*
 * Text set of the package content view; it declares no strings.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Home.Package;

public interface IContentViewStrings : IStrings
{
}
