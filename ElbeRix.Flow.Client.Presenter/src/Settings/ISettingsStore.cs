using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Settings;

/// <summary>
/// Keeps the user's settings by key on the device.
/// </summary>
public interface ISettingsStore
{
    IMaybe<bool> GetBool(string key);
    IMaybe<int> GetInt(string key);
    IMaybe<string> GetString(string key);
    IMaybe<IEnumerable<string>> GetStrings(string key);
    void PutBool(string key, bool value);
    void PutInt(string key, int value);
    void PutString(string key, string value);
    void PutStrings(string key, IEnumerable<string> strings);
}
