namespace ElbeRix.Flow.Client.Presenter.DeepLink;

/// <summary>
/// The deep links that open the client.
/// </summary>
public interface IDeepLinkService;
