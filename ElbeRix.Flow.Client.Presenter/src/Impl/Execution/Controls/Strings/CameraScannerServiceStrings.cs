/*
 * Takes the translations but reads none of them and holds no texts.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls.Strings;

public sealed class CameraScannerServiceStrings : ICameraScannerServiceStrings
{
    public CameraScannerServiceStrings(Translations translations) { }
}
