/*
 * Checks a NuGet v3 feed for a newer version of the client package and, on request, installs it.
 * CheckForNewVersion compares the feed's latest stable version with the running assembly's version
 * and sets UpdateIsAvailable. Update queries the latest version again, downloads the package into
 * memory, extracts it to a temp folder, starts its installer silently and ends the process. Both
 * methods pick the feed through FeedAddress, which reads _isDev as last set by CheckForNewVersion,
 * so Update uses the production feed unless a check has run first. Every state setter raises
 * UpdateServiceStateChanged, even when the value is unchanged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Client.Core.Network.Endpoints;
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;
using NuGet.Common;
using NuGet.Configuration;
using NuGet.Protocol;
using NuGet.Protocol.Core.Types;

namespace Client.Web.Forms;

public class UpdateService
{
    private const string PackageId = "Elberix.Connect.Web.Forms";

    private const string DevNugetFeed = "https://dev.packages.example/connect.nuget/v3/index.json";
    private const string ProdNugetFeed = "https://feed.packages.example/_packaging/client-live/nuget/v3/index.json";

    /// <summary>
    /// False until CheckForNewVersion runs, so before that the production feed is used.
    /// </summary>
    private bool _isDev;
        
    public bool IsUpdating { get; private set; }
    public bool UpdateIsAvailable { get; private set; }
    public EventHandler? UpdateServiceStateChanged;
        
    public async Task CheckForNewVersion(LoginInstallation installation)
    {
        // Any installation other than Live selects the development feed.
        _isDev = installation != LoginInstallation.Live;
        // Any exception during the check is caught, and the available flag keeps its previous
        // value.
        try
        {
            var packageSource = new PackageSource(FeedAddress());
            var sourceRepository = new SourceRepository(packageSource, Repository.Provider.GetCoreV3());
            var metaDataResource = await sourceRepository.GetResourceAsync<MetadataResource>();
            // NoCache makes the query hit the feed rather than a local HTTP cache.
            using var cacheContext = new SourceCacheContext{NoCache = true};
            // Both false arguments exclude prerelease and unlisted versions, so only stable listed
            // releases count.
            var latestVersion = await metaDataResource.GetLatestVersion(PackageId, false, false, cacheContext, NullLogger.Instance, CancellationToken.None);

            if (latestVersion == null)
            {
                return; // failed
            }

            var assembly = typeof(StartProgram).Assembly;
            var installedVersion = assembly.GetName().Version;
            // If the feed has 2.4.0 and the assembly is 2.3.x, the feed version is greater and the
            // code falls through to flag the update. An equal or older feed version, or an
            // assembly without a version, stops here.
            if (installedVersion == null || latestVersion.Version <= installedVersion)
            {
                return; // installed is latest 
            }

            // This only ever sets the flag to true; Update is what clears it.
            SetUpdateIsAvailable(true);
        } 
        catch (Exception ex)
        {
        }
    }

    public async Task Update()
    {
        // The available flag is cleared before the download starts. The finally block resets
        // IsUpdating on every path that returns.
        SetUpdateIsAvailable(false);
        SetIsUpdating(true);
        try
        {
            var packageSource = new PackageSource(FeedAddress());
            var sourceRepository = new SourceRepository(packageSource, Repository.Provider.GetCoreV3());
            var metaDataResource = await sourceRepository.GetResourceAsync<MetadataResource>();
            using var cacheContext = new SourceCacheContext{NoCache = true};
                
            // This is queried again rather than reused from the check, so it installs whatever is
            // latest now.
            var latest = await metaDataResource.GetLatestVersion(PackageId, false, false, cacheContext, NullLogger.Instance, CancellationToken.None);
            if (latest == null)
            {
                // failed
                return;
            }
                

            var installerFile = null as string;
            var success = false;
            try
            {
                // A GUID makes the folder name unique per run; the existence check clears any
                // leftover folder of the same name.
                var temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToShortGuid());
                if (Directory.Exists(temp))
                {
                    Directory.Delete(temp, true);
                }

                using var cache = new SourceCacheContext { NoCache = true };
                var packageFinder = await sourceRepository.GetResourceAsync<FindPackageByIdResource>();
                // The whole package is held in memory before it is extracted.
                using var packageStream = new MemoryStream();
                await packageFinder.CopyNupkgToStreamAsync(
                    PackageId,
                    latest,
                    packageStream,
                    cache,
                    NullLogger.Instance,
                    CancellationToken.None);

                // An empty stream after the copy counts as a failed download.
                if (packageStream.Length == 0)
                {
                    // failed
                    return;
                }

                // The copy leaves the position at the end, so the stream is rewound before
                // extraction reads it.
                packageStream.Position = 0;
                NugetExtractor.ExtractContents(temp, packageStream, PackageId);
                // Only the top level of the extracted folder is searched, and the first .exe found
                // is used.
                installerFile = Directory.EnumerateFiles(temp).FirstOrDefault(f => f.EndsWith(".exe"));
                success = true;
            }
            catch (Exception ex)
            {
                // Failed to download
            }

            // A download exception, or a package with no .exe, ends the update here, and the
            // finally block clears IsUpdating.
            if (!success || string.IsNullOrEmpty(installerFile))
            {
                // failed
                return;
            }

            // The installer is started with /silent, then the process exits with code 0 so the
            // installer can replace the running files.
            Process.Start(installerFile, "/silent");
            Environment.Exit(0);
        } catch (Exception ex)
        {
            return;
        } finally
        {
            SetIsUpdating(false);
        }
    }

    /// <summary>
    /// The installation's feed; CLIENT_SERVER_BASE_ADDRESS, when set, points it at that server (its path kept), as it
    /// points the installation's other addresses.
    /// </summary>
    private string FeedAddress()
    {
        var feed = _isDev ? DevNugetFeed : ProdNugetFeed;
        // A non-empty variable replaces the scheme and host. Trailing slashes are trimmed because
        // the feed's AbsolutePath begins with "/".
        return Environment.GetEnvironmentVariable(InstallationAddressResolver.BaseAddressVariable) is { Length: > 0 } server
            ? server.TrimEnd('/') + new Uri(feed).AbsolutePath
            : feed;
    }

    private void SetIsUpdating(bool value)
    {
        IsUpdating = value;
        UpdateServiceStateChanged?.Invoke(this, EventArgs.Empty);
    }
        
    private void SetUpdateIsAvailable(bool value)
    {
        UpdateIsAvailable = value;
        UpdateServiceStateChanged?.Invoke(this, EventArgs.Empty);
    }
}
