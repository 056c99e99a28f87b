/*
 * Localised texts of the external app service; it declares no members of its own.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ExternalApp;

public interface IExternalAppServiceStrings : IStrings
{
}
