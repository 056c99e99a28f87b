namespace ElbeRix.Flow.Client.Presenter.Shared;

public enum Theme
{
    Default,
    Dark,
    Light,
    Auto
}

/// <summary>
/// The colour theme the user chose.
/// </summary>
public interface IThemeManager
{
    Theme GetCurrentTheme();
    Theme GetTheme(string name);
}
