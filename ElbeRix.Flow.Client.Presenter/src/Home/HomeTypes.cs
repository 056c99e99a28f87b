using Client.Glossary;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Home;

public enum InitializationMode
{
    FirstTime,
    Again
}

/// <summary>
/// The state of the user's local data and sync work that the home bar's badge shows: whether my data is
/// on, and whether something is pending, needs attention or failed.
/// </summary>
[Flags]
public enum MyDataStatus
{
    None = 0,
    Enabled = 1,
    Pending = 2,
    Warning = 4,
    Error = 8
}

/// <summary>
/// An app the user can start.
/// </summary>
public interface IApplication
{
    AppId Id { get; }
    ApplicationPackageId PackageId { get; }
}

public record StartApplicationParameters(AppId AppId, AppArchitectureType ArchitectureType);

/// <summary>
/// An app to start in diagnostic mode, at the version the designer names.
/// </summary>
public record StartApplicationInDiagnosticModeParameter(AppVersionReference AppVersionReference, AppArchitectureType ArchitectureType);

public record OpenContextMenuParameters(AppId AppId, AppArchitectureType ArchitectureType);

public record OpenSearchContextMenuParameters(AppId AppId, ApplicationPackageId ApplicationPackageId, AppArchitectureType ArchitectureType);

/// <summary>
/// An app marked as favourite, with its place in the list.
/// </summary>
public record FavoriteApp(AppId AppId, string Title, AppArchitectureType Architecture);

/// <summary>
/// A favourite app as its card on the home view shows it.
/// </summary>
public record FavoriteApplication(FavoriteApp FavApp, ApplicationPackageId PackageId, string Icon, string HexColor, string Description,
    bool IsPaused, bool HasErrors) : IApplication
{
    public AppId Id => FavApp.AppId;
    public string Title => FavApp.Title;
    public AppArchitectureType ArchitectureType => FavApp.Architecture;
}

/// <summary>
/// A favourite inbox as its card on the home view shows it: its number of tasks, or that they are
/// still being made or could not be.
/// </summary>
public record FavoriteInbox(FavoriteApp FavApp, ApplicationPackageId PackageId, string Icon, string HexColor, string Description,
    bool HasErrors, int NbrOfInboxItems, bool IsLoading, bool FailedDuringTaskGeneration) : IApplication
{
    public AppId Id => FavApp.AppId;
    public string Title => FavApp.Title;
}

/// <summary>
/// The favourite apps and inboxes shown first on the home view.
/// </summary>
public record FavorizedAppsCollection(IReadOnlyList<IEither<FavoriteApplication, FavoriteInbox>> ApplicationsAndInboxes);

/// <summary>
/// One package of apps published to the user, as its card shows it.
/// </summary>
public record ApplicationPackage(ApplicationPackageId Id, string Title, string Icon, string HexColor, int NumberOfApplications);

public record ApplicationPackageCollection(IReadOnlyList<ApplicationPackage> ApplicationPackages);
