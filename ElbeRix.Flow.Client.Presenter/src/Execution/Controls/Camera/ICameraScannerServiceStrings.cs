/*
 * Localised texts of the camera scanner service; it declares no members of its own.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;

public interface ICameraScannerServiceStrings : IStrings
{
}
