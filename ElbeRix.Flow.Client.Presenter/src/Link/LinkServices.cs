using ElbeRix.Framework.Util;
using ElbeRix.Flow.Client.Presenter.Execution;

namespace ElbeRix.Flow.Client.Presenter.Link;

/// <summary>
/// Takes the link the client was opened with.
/// </summary>
public interface ILinkWriter
{
    void SetLink(ILink link);
}

/// <summary>
/// Gives the link the client was opened with.
/// </summary>
public interface ILinkProvider
{
    /// <summary>
    /// The link, once: a link opens the client's start once.
    /// </summary>
    IMaybe<ILink> TakeLink();
}

/// <summary>
/// Opens the links to apps.
/// </summary>
public interface IApplicationLinkService;
