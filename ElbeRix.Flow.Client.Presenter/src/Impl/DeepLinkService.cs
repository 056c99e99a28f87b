using ElbeRix.Flow.Client.Presenter.DeepLink;

namespace ElbeRix.Flow.Client.Presenter.Impl;

/// <summary>
/// The deep links that open the client. No screen hands it a link or asks for one yet, so it holds
/// none; the clock it is made with is for the links' age once they come.
/// </summary>
public class DeepLinkService : IDeepLinkService
{
    public DeepLinkService(TimeProvider timeProvider)
    {
    }
}
