using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;

public sealed class FailureStrings : IFailureStrings
{
    public FailureStrings(Translations translations) { }
}
