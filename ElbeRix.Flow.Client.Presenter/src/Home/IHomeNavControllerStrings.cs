/*
 * Text set of the home navigation controller; it declares no strings.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Home;

public interface IHomeNavControllerStrings : IStrings
{
}
