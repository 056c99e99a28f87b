/*
 * Texts handed to the menu selection view; it declares none beyond IStrings.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.MenuSelection;

public interface IMenuSelectionStrings : IStrings
{
}
