/*
 * Implements the external scanner strings for the execution screen, made over the client's
 * translations.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Resolution;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution;

public sealed class ExternalScannerStrings : IExternalScannerStrings
{
    public ExternalScannerStrings(Translations translations) { }
}
