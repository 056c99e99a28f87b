/*
 * Supplies the user step's button, validation and empty-list texts. Each property is
 * expression-bodied, so every read asks the translations anew with a key and an English text, and
 * a change of translations shows on the next read.
 */
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution;

public sealed class UserStepStrings(Translations translations) : IUserStepStrings
{
    /// <summary>
    /// Every key carries the UserStep prefix followed by the property's own name.
    /// </summary>
    public string Previous => translations.Translate("UserStep.Previous", "Previous");
    public string Next => translations.Translate("UserStep.Next", "Next");
    public string RequiredField => translations.Translate("UserStep.RequiredField", "Please fill in this field.");
    public string NotANumber => translations.Translate("UserStep.NotANumber", "Please enter a number.");
    public string NoData => translations.Translate("UserStep.NoData", "There is nothing to show here.");
}
