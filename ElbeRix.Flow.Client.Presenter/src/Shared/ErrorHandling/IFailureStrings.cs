using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;

public interface IFailureStrings : IStrings
{
}
