/*
 * Text set of the external scanner; it declares no strings.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution.Resolution;

public interface IExternalScannerStrings : IStrings
{
}
