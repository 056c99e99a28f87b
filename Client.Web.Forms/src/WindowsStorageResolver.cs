/*
 * Builds the Blazor storage bundle over files in a folder under the user's local application data.
 * File storage is created once per resolver. Each Create call wraps that storage together with new
 * session storage and a new setting store.
 */
#nullable enable
using System;
using System.IO;
using System.Threading.Tasks;
using Client.Core.Session;
using Client.Shared.Composition;
using Client.Web.Component.Shared;
using Client.Web.Component.Shared.Services;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Impl;
using ElbeRix.Framework.Storage;

namespace Client.Web.Forms;

public class WindowsStorageResolver(IExceptionCaughtLogger exceptionCaughtLogger) : IStorageFactory<BlazorStorageResolver>
{
    private readonly IExceptionCaughtLogger _exceptionCaughtLogger = exceptionCaughtLogger;
    /// <summary>
    /// A field initializer, so the storage root is fixed when the resolver is built.
    /// </summary>
    private readonly IOFilePersistentStorage _storage = IOFilePersistentStorage.Create(GetFilesRootPath());

    public async ValueTask<BlazorStorageResolver> Create()
    {
        // Preferences are kept in a "preferences" subsector of the same file storage rather than a
        // separate root.
        var settingStore = await SettingStore.Create(_storage.Subsector("preferences"));

        return new BlazorStorageResolver(
            _storage,
            new SessionPersistentStorage(new SecureSessionStorage(), _exceptionCaughtLogger),
            settingStore
        );
    }

    private static string GetFilesRootPath()
    {
        // On Windows this resolves to the LocalApplicationData folder plus CloudNCWebApp, and it
        // is per user.
        return Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "CloudNCWebApp");
    }
}
