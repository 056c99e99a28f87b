using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution;

public interface IUserStepStrings : IStrings
{
    string Previous { get; }
}
