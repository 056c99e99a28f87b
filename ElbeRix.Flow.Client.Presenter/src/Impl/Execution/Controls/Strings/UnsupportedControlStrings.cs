/*
 * Supplies the one unsupported-control message, looked up by Translate under its key on every
 * read.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Strings;

public sealed class UnsupportedControlStrings(Translations translations) : IUnsupportedControlStrings
{
    public string UnsupportedControl => translations.Translate("UnsupportedControl.UnsupportedControl", "This control is not supported.");
}
