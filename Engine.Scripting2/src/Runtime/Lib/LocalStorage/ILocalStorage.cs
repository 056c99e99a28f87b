namespace Engine.Scripting2.Runtime.Lib.LocalStorage;

/// <summary>
/// The texts scripts keep on the device, by partition and key.
/// </summary>
public interface ILocalStorage
{
    ValueTask<Entry?> Get(string partition, string key);
    ValueTask<bool> Set(string partition, string key, string value);
    ValueTask<bool> Exists(string partition, string key);
    ValueTask<bool> Delete(string partition, string key);
    ValueTask<bool> DeleteAll(string partition);
    ValueTask<string[]> ListKeys(string partition);
}
