using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution;

public sealed class UserStepStrings(Translations translations) : IUserStepStrings
{
    public string Previous => translations.Translate("UserStep.Previous", "Previous");
}
