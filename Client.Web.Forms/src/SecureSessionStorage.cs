/*
 * Passes each call straight through to SecureStorage, which keeps every entry as an encrypted file
 * named by its id. It adds no caching or checks, so missing or unreadable entries behave exactly
 * as they do in SecureStorage.
 */
using System.Text.Json;
using Client.Core;
using Client.Core.Session;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Framework.Util;

namespace Client.Web.Forms;

public class SecureSessionStorage
{
    private readonly SecureStorage _storage = new SecureStorage();

    public void AddEntry(string id, string value)
    {
        _storage.SetValue(id, value);
    }

    public void DeleteEntry(string id)
    {
        _storage.DeleteKey(id);
    }

    public bool HasEntry(string id)
    {
        return _storage.HasKey(id);
    }

    public string ReadEntry(string id)
    {
        return _storage.GetValue(id);
    }
}
