/*
 * Gives the labels of an app's contextual menu. Each read translates again by a "ContextualMenu."
 * key, with the English text passed beside it.
 */
using ElbeRix.Flow.Client.Presenter.Home.Contextual;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Home;

public sealed class ContextualMenuStrings(Translations translations) : IContextualMenuStrings
{
    /// <summary>
    /// The menu shows AddFavorite or RemoveFavorite, depending on whether the app is already a
    /// favourite.
    /// </summary>
    public string AddFavorite => translations.Translate("ContextualMenu.AddFavorite", "Add to favourites");
    /// <summary>
    /// This is the label of the Start entry when the app already has a running execution. Otherwise
    /// Start is used.
    /// </summary>
    public string Continue => translations.Translate("ContextualMenu.Continue", "Continue");
    public string OpenInbox => translations.Translate("ContextualMenu.OpenInbox", "Open inbox");
    public string RemoveFavorite => translations.Translate("ContextualMenu.RemoveFavorite", "Remove from favourites");
    public string Restart => translations.Translate("ContextualMenu.Restart", "Restart");
    public string Start => translations.Translate("ContextualMenu.Start", "Start");
    public string Stop => translations.Translate("ContextualMenu.Stop", "Stop");
}
