/*
 * Labels for the contextual menu's entries, including Continue beside Start and separate add and
 * remove favourite texts.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Home.Contextual;

public interface IContextualMenuStrings : IStrings
{
    string AddFavorite { get; }
    string Continue { get; }
    string OpenInbox { get; }
    string RemoveFavorite { get; }
    string Restart { get; }
    string Start { get; }
    string Stop { get; }
}
