/*
 * Gives tests a settings screen whose values persist as JSON in the composition folder.
 * CreateSettingsView layers en-GB defaults over StoredSettings, builds the presenter with the
 * shared dialogs, resolver and UI runner, and enrols the view model with itself before returning
 * it. FileSettingsStore reads its file once, when constructed, and rewrites the whole file on each
 * Put. A new composition created over the same folder therefore picks up every value saved
 * earlier.
 */
using System.Text.Json;
using Client.Core;
using Client.Core.Storage;
using Client.Core.Tests;
using Client.ViewModels;
using Client.ViewModels.Misc;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Flow.Client.Presenter.Impl.Languages;
using ElbeRix.Flow.Client.Presenter.Impl.Settings;
using ElbeRix.Flow.Client.Presenter.Settings;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

public sealed partial class Composition
{
    /// <summary>
    /// The keys 008's injector resolver keeps the settings under.
    /// </summary>
    public static readonly SettingsKeyCollection SettingsKeys = new("LanguageKey", "AutoLoadWorkflowsKey", "KeyboardCompatibility",
        "KeepAlive", "ErrorVibrate", "ErrorSound", "diagnosticEnabled", "soundOnCheckpoint", "GPSPosition", "ShowWorkflowAnimations",
        "AutoFocusInputField", "TestTextFocusable", "fullscreenMode", "NumberOfGridRows", "SuffixKey", "ScannerWedgeMode",
        "UserStepExpandedPerDefault", "ThemeKey");

    /// <summary>
    /// The settings store kept in the composition's folder, so a restart over the folder finds it.
    /// </summary>
    public FileSettingsStore StoredSettings => field ??= new FileSettingsStore(Path.Combine(Folder, "settings.json"));

    /// <summary>
    /// The settings view model over the presenter as 011's CreateSettingsViewPresenter builds it.
    /// </summary>
    public SettingsViewModel CreateSettingsView()
    {
        // Values are read through StoredSettings, with a DefaultSettings built for en-GB as the
        // fallback layer.
        var settings = new SettingsFromStoreWithDefaults(Folder, StoredSettings, SettingsKeys, new DefaultSettings("en-GB"));
        var localStorage = new FlowScriptLocalStorageProvider(IOFilePersistentStorage.Create(Path.Combine(Folder, "local")),
            new EnvironmentKeyProvider(ApplicationState.GetSessionStateReader));
        // StoredSettings also goes to the presenter and the language service, so a change written
        // by either one lands in the same file.
        var presenter = new SettingsViewPresenter(new SettingsViewBridge(localStorage), settings, StoredSettings, SettingsKeys, Dialogs,
            Resolver, new LanguageService(Resolver, StoredSettings), Ui, Actions);
        var view = new SettingsViewModel(presenter, Fake.Of<IGridRowProvider>(), Fake.Of<IUserStepExpandedProvider>());
        // Enrols the view model as its own view before it is returned, as SignIn does for the
        // login view.
        view.Enrol(view);
        return view;
    }
}

/// <summary>
/// The settings as JSON in a file, written at each change.
/// </summary>
public sealed class FileSettingsStore(string path) : ISettingsStore
{
    /// <summary>
    /// Loaded once, in the constructor; with no file the store starts empty, and edits made to the
    /// file afterwards are not seen.
    /// </summary>
    private readonly Dictionary<string, JsonElement> _values = File.Exists(path)
        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))!
        : [];

    /// <summary>
    /// Each getter reads the stored element with the matching JsonElement accessor, which throws
    /// when the key holds another kind of value, such as GetBoolean on a number.
    /// </summary>
    public IMaybe<bool> GetBool(string key) => Get(key, value => value.GetBoolean());
    public IMaybe<int> GetInt(string key) => Get(key, value => value.GetInt32());
    public IMaybe<string> GetString(string key) => Get(key, value => value.GetString()!);
    /// <summary>
    /// Lists are deserialised from the element, so a value stored by PutStrings as ["a","b"] reads
    /// back as those two strings.
    /// </summary>
    public IMaybe<IEnumerable<string>> GetStrings(string key) => Get(key, value => value.Deserialize<List<string>>()!.AsEnumerable());
    public void PutBool(string key, bool value) => Put(key, value);
    public void PutInt(string key, int value) => Put(key, value);
    public void PutString(string key, string value) => Put(key, value);
    /// <summary>
    /// ToList runs a lazy sequence once before serialising, so it is stored as a JSON array.
    /// </summary>
    public void PutStrings(string key, IEnumerable<string> strings) => Put(key, strings.ToList());

    /// <summary>
    /// A missing key gives an empty maybe instead of throwing; a present key is converted at once.
    /// </summary>
    private IMaybe<T> Get<T>(string key, Func<JsonElement, T> read) =>
        _values.TryGetValue(key, out var value) ? read(value).ToSome() : Actually.No<T>();

    private void Put<T>(string key, T value)
    {
        // Serialising to an element keeps the in-memory map in the same shape as values loaded
        // from the file.
        _values[key] = JsonSerializer.SerializeToElement(value);
        // The whole map is rewritten on every change, so the file always matches _values.
        File.WriteAllText(path, JsonSerializer.Serialize(_values));
    }
}
