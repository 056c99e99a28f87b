// Stands in for 003's SecureStorage, whose DPAPI (ProtectedData, Windows only) encrypts each value for the Windows user:
// here each value is a plain, unencrypted file in the same folder.
namespace Client.Web.Forms;

/// <summary>
/// The window's protected store without its encryption: a plain file per value under LocalApplicationData.
/// </summary>
public class SecureStorage
{
    // Read at each use, as a window's other storage is: a later window of the same process (a test's) gets its own folder.
    private static string Root => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CalreVexWebApp", "Protection");

    public void SetValue(string id, string value)
    {
        Directory.CreateDirectory(Root);
        File.WriteAllText(Path.Combine(Root, id), value);
    }

    public void DeleteKey(string id) => File.Delete(Path.Combine(Root, id));

    public bool HasKey(string id) => File.Exists(Path.Combine(Root, id));

    /// <summary>
    /// As with the window's store, any failure gives an empty string instead of an exception.
    /// </summary>
    public string GetValue(string id)
    {
        try
        {
            return HasKey(id) ? File.ReadAllText(Path.Combine(Root, id)) : string.Empty;
        }
        catch
        {
            return string.Empty;
        }
    }
}
