/*
 * Supplies the local-data resource menu's download label, passing its key and English text to
 * Translations.Translate on every read.
 */
using ElbeRix.Flow.Client.Presenter.MyData.Contextual.LocalData;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.MyData;

public sealed class LocalDataResourceContextualMenuStrings(Translations translations) : ILocalDataResourceContextualMenuStrings
{
    public string Download => translations.Translate("LocalDataResourceContextualMenu.Download", "Download");
}
