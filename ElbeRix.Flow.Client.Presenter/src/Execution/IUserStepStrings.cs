/*
 * Texts a user step needs: navigation labels and validation messages for fields.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Execution;

public interface IUserStepStrings : IStrings
{
    string Previous { get; }
    string Next { get; }
    string RequiredField { get; }
    string NotANumber { get; }
    string NoData { get; }
}
