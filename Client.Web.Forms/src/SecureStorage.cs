/*
 * Keeps string values encrypted with Windows DPAPI in current-user scope, one file per id in a
 * Protection folder under local application data. Only the same Windows user can decrypt them.
 * Every write replaces the whole file.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Client.Web.Forms;

public class SecureStorage
{
    private static string GetFilesRootPath()
    {
        return Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "CalreVexWebApp",
            "Protection");
    }

    public SecureStorage()
    {
        EnsureRootExists();
    }

    private static void EnsureRootExists()
    {
        if (!Directory.Exists(GetFilesRootPath()))
        {
            Directory.CreateDirectory(GetFilesRootPath());
        }
    }

    public void SetValue(string id, string value)
    {
        // The folder is checked again on every write in case it was deleted after this object was
        // constructed.
        EnsureRootExists();

        var encrypted = ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser);

        File.WriteAllBytes(GetPath(id), encrypted);
    }

    public void DeleteKey(string id)
    {
        if (HasKey(id))
        {
            File.Delete(GetPath(id));
        }
    }

    public bool HasKey(string id)
    {
        return File.Exists(GetPath(id));
    }

    /// <summary>
    /// A missing file or any failure, such as data that cannot be decrypted, returns an empty
    /// string, so callers cannot tell a missing value from an empty one.
    /// </summary>
    public string GetValue(string id)
    {
        try
        {
            if (!HasKey(GetPath(id)))
                return string.Empty;
            
            var decrypted = ProtectedData.Unprotect(File.ReadAllBytes(GetPath(id)), null, DataProtectionScope.CurrentUser);

            return Encoding.UTF8.GetString(decrypted);
        }
        catch
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// The id is used directly as the file name inside the storage folder.
    /// </summary>
    private static string GetPath(string member)
    {
        return Path.Combine(GetFilesRootPath(), member);
    }
}
