/*
 * Texts of the navigable app execution view, holding just the back text.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.NavApp;

public interface INavAppExecutionViewStrings : IStrings
{
    string BackText { get; }
}
