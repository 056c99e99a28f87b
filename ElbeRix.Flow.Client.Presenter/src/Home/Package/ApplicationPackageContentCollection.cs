using Client.Glossary;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Home.Package;

/// <summary>
/// The apps and inboxes of one package.
/// </summary>
public record ApplicationPackageContentCollection(IReadOnlyList<IEither<Application, InboxApp>> ApplicationsAndInboxes);

/// <summary>
/// An app of a package as its card shows it.
/// </summary>
public record Application(AppId Id, ApplicationPackageId PackageId, AppArchitectureType ArchitectureType, string Title, string Description,
    string Icon, string HexColor, string VersionNumber, bool IsPaused, bool HasErrors, bool IsFavorized) : IApplication;

/// <summary>
/// An inbox of a package as its card shows it: its number of tasks, or that they are still being made
/// or could not be.
/// </summary>
public record InboxApp(AppId Id, ApplicationPackageId PackageId, string Title, string Description, string Icon, string HexColor,
    string VersionNumber, bool HasErrors, bool IsFavorite, int NbrOfTasks, bool IsLoading, bool FailedDuringLoading) : IApplication;
