using ElbeRix.Flow.Client.Presenter.DeepLink;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl;

/// <summary>
/// The workflow start the last deep link asked for, until home navigation takes it. The clock it is
/// made with is not read yet: nothing says how old a link may be.
/// </summary>
public class DeepLinkService : IDeepLinkService
{
    private IMaybe<DeepLinkEvent> _deepLink = Actually.No<DeepLinkEvent>();

    public DeepLinkService(TimeProvider timeProvider)
    {
    }

    public void Put(DeepLinkEvent deepLinkEvent) => _deepLink = deepLinkEvent.ToSome();

    public IMaybe<DeepLinkEvent> Take() => Interlocked.Exchange(ref _deepLink, Actually.No<DeepLinkEvent>());
}
