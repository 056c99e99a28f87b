/*
 * Takes the translations but reads none of them and holds no texts.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls.MenuSelection;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Strings;

public sealed class MenuSelectionStrings : IMenuSelectionStrings
{
    public MenuSelectionStrings(Translations translations) { }
}
