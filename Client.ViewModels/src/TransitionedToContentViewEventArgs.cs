/*
 * Holds the package and app identifiers of a content-view transition, as a plain class rather than
 * EventArgs.
 */
using Client.Glossary;

namespace Client.ViewModels;

public class TransitionedToContentViewEventArgs
{
    public ApplicationPackageId PackageId { get; }
    public AppId AppId { get; }

    public TransitionedToContentViewEventArgs(ApplicationPackageId packageId, AppId appId)
    {
        PackageId = packageId;
        AppId = appId;
    }
}
