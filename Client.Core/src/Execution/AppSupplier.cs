/*
 * Loads app workflows as streams from library item sources and parses them into workflow models.
 * Each public method follows the same path: obtain an optional stream, return None if none
 * arrives, then parse it with one of two readers and dispose of the stream afterwards. Plain and
 * navigation workflows each have a download variant that takes a content key and a transient
 * variant that takes only a version. A combined method tries local library item storage first and
 * falls back to the transient download. All cancellation comes from a token read from the shared
 * cancellation querist on each call.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Client.Glossary;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Framework.Util;

namespace Client.Core.Execution
{
    /// <summary>
    /// Adapts app identifiers, content keys and versions to library item types with To&lt;&gt;,
    /// then passes the results to the download service or storage.
    /// </summary>
    public class AppSupplier : IAppSupplier
    {
        private readonly ILibraryItemStorage _libraryItemStorage;
        private readonly ISequentialAppStreamReader _sequentialAppStreamReader;
        private readonly INavAppWorkflowStreamReader _navAppWorkflowStreamReader;
        private readonly ILibraryItemDownloadService _libraryItemDownloadService;
        private readonly ICancellationStateQuerist _cancellationStateQuerist;

        public AppSupplier(
            ILibraryItemStorage libraryItemStorage,
            ISequentialAppStreamReader sequentialAppStreamReader,
            INavAppWorkflowStreamReader navAppWorkflowStreamReader,
            ILibraryItemDownloadService libraryItemDownloadService,
            ICancellationStateQuerist cancellationStateQuerist)
        {
            _libraryItemStorage = libraryItemStorage;
            _sequentialAppStreamReader = sequentialAppStreamReader;
            _navAppWorkflowStreamReader = navAppWorkflowStreamReader;
            _libraryItemDownloadService = libraryItemDownloadService;
            _cancellationStateQuerist = cancellationStateQuerist;
        }

        public async Task<IMaybe<Workflow>> GetApp(AppId id, AppContentKey contentKey,
            ApplicationPackageId packageId)
        {
            // The cancellation token is read at call time, so a cancellation requested before this
            // call already affects the download.
            if (await _libraryItemDownloadService.FetchLibraryItem(packageId, id.To<LibraryItemId>(), contentKey.To<LibraryItemContentKey>(), _cancellationStateQuerist.GetToken()) is not Some<Stream>(var libraryItem))
            {
                return new None<Workflow>();
            }
            // Disposes of the downloaded stream once Read finishes, including when Read throws;
            // the alias and libraryItem are the same object.
            await using Stream libraryItemStream = libraryItem;
            return await _sequentialAppStreamReader.Read(id, contentKey.Version, libraryItem);
        }

        public async Task<IMaybe<Workflow>> GetAppTransient(AppId id, AppVersion version,
            ApplicationPackageId packageId)
        {
            // The transient fetch is keyed by version alone, not by the full content key the
            // non-transient path uses.
            if (await _libraryItemDownloadService.FetchLibraryItemTransient(packageId, id.To<LibraryItemId>(),
                    version.To<LibraryItemVersion>(), _cancellationStateQuerist.GetToken()) is not Some<Stream>(
                    var libraryItem))
            {
                return new None<Workflow>();
            }
            await using Stream libraryItemStream = libraryItem;
            return await _sequentialAppStreamReader.Read(id, version, libraryItem);
        }

        public async Task<IMaybe<NavAppWorkflow>> GetNavAppWorkflow(AppId id, AppContentKey contentKey,
            ApplicationPackageId packageId)
        {
            // Captured once so the same token governs both the download and the parse below.
            CancellationToken cancellationToken = _cancellationStateQuerist.GetToken();
            if (await _libraryItemDownloadService.FetchLibraryItem(packageId, id.To<LibraryItemId>(), contentKey.To<LibraryItemContentKey>(), cancellationToken) is not Some<Stream>(var libraryItem))
            {
                return new None<NavAppWorkflow>();
            }
            await using Stream libraryItemStream = libraryItem;
            NavAppWorkflow app = await _navAppWorkflowStreamReader.Read(libraryItem, cancellationToken);
            // The navigation reader returns the workflow directly, so a successful read is always
            // wrapped in Some here, whereas the sequential reader returns its own IMaybe.
            return new Some<NavAppWorkflow>(app);
        }

        public async Task<IMaybe<NavAppWorkflow>> GetNavAppWorkflowTransient(AppId id, AppContentKey contentKey,
            ApplicationPackageId packageId)
        {
            CancellationToken cancellationToken = _cancellationStateQuerist.GetToken();
            // Only the version part of the content key is used for the transient fetch.
            if (await _libraryItemDownloadService.FetchLibraryItemTransient(packageId, id.To<LibraryItemId>(), contentKey.Version.To<LibraryItemVersion>(), cancellationToken)
                is not Some<Stream>(var libraryItem))
            {
                return new None<NavAppWorkflow>();
            }
            await using Stream libraryItemStream = libraryItem;
            NavAppWorkflow app = await _navAppWorkflowStreamReader.Read(libraryItem, cancellationToken);
            return new Some<NavAppWorkflow>(app);
        }

        /// <summary>
        /// Reads from local storage when the item is present and falls back to a transient download
        /// otherwise; the download service's non-transient fetch is not used on this path.
        /// </summary>
        public async Task<IMaybe<Workflow>> GetAppFromStorageOrTransient(AppId id,
            AppContentKey contentKey, ApplicationPackageId packageId)
        {
            LibraryItemId libraryItemId = id.To<LibraryItemId>();
            // The existence check and the read are separate calls, so the item can still come back
            // as None in the second step.
            if (!await _libraryItemStorage.ContainsLibraryItem(libraryItemId, contentKey.To<LibraryItemContentKey>()))
            {
                return await GetAppTransient(id, contentKey.Version, packageId);
            }
            if (await _libraryItemStorage.GetLibraryItem(libraryItemId, contentKey.To<LibraryItemContentKey>()) is not Some<Stream>(var libraryItem))
            {
                // Same fallback as above, covering an item that was reported present but could not
                // be opened.
                return await GetAppTransient(id, contentKey.Version, packageId);
            }
            await using Stream libraryItemStream = libraryItem;
            return await _sequentialAppStreamReader.Read(id, contentKey.Version, libraryItem);
        }
    }
}
