using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Link;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Links;

/// <summary>
/// The link the host was opened with (the link writer), until the start takes it (the link provider).
/// </summary>
public class LinkStore : ILinkWriter, ILinkProvider
{
    private IMaybe<ILink> _link = Actually.No<ILink>();

    public void SetLink(ILink link) => _link = link.ToSome();

    public IMaybe<ILink> TakeLink() => Interlocked.Exchange(ref _link, Actually.No<ILink>());
}
