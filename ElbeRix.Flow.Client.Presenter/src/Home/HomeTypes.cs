using Client.Glossary;

namespace ElbeRix.Flow.Client.Presenter.Home;

public enum InitializationMode
{
    FirstTime,
    Again
}

/// <summary>
/// What the user's local data and sync work need: nothing, a download, or attention to errors.
/// </summary>
[Flags]
public enum MyDataStatus
{
    None = 0,
    DownloadRequired = 1,
    UnresolvedErrors = 2
}

/// <summary>
/// An app the user can start.
/// </summary>
public interface IApplication
{
    AppId AppId { get; }
    string Title { get; }
}

public record StartApplicationParameters(AppId AppId, AppArchitectureType ArchitectureType);

public record OpenContextMenuParameters(AppId AppId, AppArchitectureType ArchitectureType);

public record OpenSearchContextMenuParameters(AppId AppId, ApplicationPackageId ApplicationPackageId, AppArchitectureType ArchitectureType);

/// <summary>
/// An app marked as favourite, with its place in the list.
/// </summary>
public record FavoriteApp(AppId AppId, string Title, AppArchitectureType Architecture);

/// <summary>
/// The favourite apps and inboxes shown first on the home view.
/// </summary>
public record FavorizedAppsCollection(IReadOnlyList<FavoriteApp> ApplicationsAndInboxes);

/// <summary>
/// One package of apps published to the user.
/// </summary>
public record ApplicationPackage(ApplicationPackageId Id, string Name);

public record ApplicationPackageCollection(IReadOnlyList<ApplicationPackage> ApplicationPackages);
