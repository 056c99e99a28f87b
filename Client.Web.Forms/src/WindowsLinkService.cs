/*
 * Holds the latest link and a single change callback.
 */
using System;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Framework.Util;

namespace Client.Web.Forms;

public class WindowsLinkService
{
    private IMaybe<ILink> _link = new Maybe<ILink>();
    private Action<ILink>? _onLinkChanged;

    public IMaybe<ILink> GetLink()
    {
        return _link;
    }

    /// <summary>
    /// An empty value is stored too, but the callback fires only when a link is present. A handler
    /// set later replaces the earlier one and is not called for the link already stored.
    /// </summary>
    public void SetLink(IMaybe<ILink> link)
    {
        _link = link;
        if (link.TryGetValue(out var value))
        {
            _onLinkChanged?.Invoke(value);
        }
    }

    public void SetOnLinkChangedHandler(Action<ILink> handler)
    {
        _onLinkChanged = handler;
    }
}
