/*
 * Checks the settings view model built from a fresh composition: its defaults, changes made
 * through its Change methods, and whether those changes survive into a second composition over the
 * same folder. It also checks that a language switch swaps the resolved texts and raises a change
 * notification.
 */
using ElbeRix.Flow.Client.Presenter.Settings;

namespace ElbeRix.Flow.Client.Presenter.Tests;

public sealed class SettingsTests
{
    [Fact]
    public async Task AChangedSettingIsStoredShownAndFoundAgainAfterARestart()
    {
        var composition = await Composition.Create();
        var view = composition.CreateSettingsView();
        Assert.Equal(("Default", 10, false, true), (view.Theme, view.NumberOfGridRows, view.IsModePreSuffix, view.ErrorSound));

        view.ChangeTheme("Dark");
        view.ChangeNumberOfGridRows(25);
        view.ChangeScannerWedgeMode((int)ScannerWedgeListenerMode.PreSuffix);
        view.ChangeBarcodeSuffix("|");
        view.ChangeErrorSound(false);
        Assert.Equal(("Dark", 25, true, "|", false), (view.Theme, view.NumberOfGridRows, view.IsModePreSuffix, view.Suffix, view.ErrorSound));

        // A second composition over the first one's folder models a restart, so these values can
        // only come from what the first view stored.
        var restarted = (await Composition.Create(composition.Folder)).CreateSettingsView();
        Assert.Equal(("Dark", 25, true, "|", false), (restarted.Theme, restarted.NumberOfGridRows, restarted.IsModePreSuffix, restarted.Suffix, restarted.ErrorSound));
        Assert.Empty(restarted.LockedSettingsKeys);
    }

    [Fact]
    public async Task ALanguageSwitchChangesTheTextsAndTellsTheView()
    {
        var composition = await Composition.Create();
        var view = composition.CreateSettingsView();
        var changes = new List<string?>();
        view.PropertyChanged += (_, change) => changes.Add(change.PropertyName);
        Assert.Equal(["Deutsch", "English"], view.AllLanguages.Select(language => language.Name).Order());

        view.ChangeLanguage("de");

        Assert.Equal(("de", "Deutsch"), (view.LanguageCode, view.GetLanguageName()));
        // The notification carries the view model's type name as its property name rather than the
        // name of a single property, which is what this Contains check expects.
        Assert.Contains(nameof(global::Client.ViewModels.SettingsViewModel), changes);
        Assert.Equal("Einstellungen", composition.Resolver.Resolve<ISettingsStrings>().Settings);
    }
}
