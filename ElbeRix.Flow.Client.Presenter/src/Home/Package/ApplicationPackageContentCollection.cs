using ElbeRix.Flow.Client.Presenter.Home.Contextual;

namespace ElbeRix.Flow.Client.Presenter.Home.Package;

/// <summary>
/// The apps and inboxes of one package.
/// </summary>
public record ApplicationPackageContentCollection(IReadOnlyList<IApplication> ApplicationsAndInboxes);
