using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.DeepLink;

/// <summary>
/// The deep links that open the client: a workflow start a link asks for waits here until home
/// navigation takes it and asks the user.
/// </summary>
public interface IDeepLinkService
{
    void Put(DeepLinkEvent deepLinkEvent);

    /// <summary>
    /// The start asked for, once.
    /// </summary>
    IMaybe<DeepLinkEvent> Take();
}
