/*
 * Dialog texts, read anew from the translations under "Dialog." plus the property name on each
 * access.
 */
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl;

public sealed class DialogStrings(Translations translations) : IDialogStrings
{
    public string Add => translations.Translate("Dialog.Add", "Add");
    public string Cancel => translations.Translate("Dialog.Cancel", "Cancel");
    public string Details => translations.Translate("Dialog.Details", "Details");
    /// <summary>
    /// Key "Ok", English text "OK".
    /// </summary>
    public string Ok => translations.Translate("Dialog.Ok", "OK");
}
