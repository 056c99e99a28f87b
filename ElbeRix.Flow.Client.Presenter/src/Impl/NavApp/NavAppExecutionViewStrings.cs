using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Impl.NavApp;

public sealed class NavAppExecutionViewStrings(Translations translations) : INavAppExecutionViewStrings
{
    public string BackText => translations.Translate("NavAppExecutionView.BackText", "Back");
}
