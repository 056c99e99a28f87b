using ElbeRix.Flow.Client.Presenter.Values;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls;

/// <summary>
/// One button of a combined button control.
/// </summary>
public class UserStepButtonItem(string text, bool isEnabled, bool isDefault, ColorCode colorCode)
{
    public string Text() => text;
    public bool IsEnabled() => isEnabled;
    public bool IsDefault() => isDefault;
    public ColorCode ThemeColorCodeForButton() => colorCode;
}
