/*
 * Localized strings for the text input, declaring nothing beyond IStrings.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.TextInput;

public interface ITextInputStrings : IStrings
{
}
