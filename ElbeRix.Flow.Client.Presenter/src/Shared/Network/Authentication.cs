namespace ElbeRix.Flow.Client.Presenter.Shared.Network;

/// <summary>
/// Opens the sign-in page of the identity provider.
/// </summary>
public interface IAuthenticationInvoker;

/// <summary>
/// Takes the identity provider's answer when the sign-in page calls the client back.
/// </summary>
public interface IAuthenticationCallbackHandler;

/// <summary>
/// Opens the browser in which the user signs in.
/// </summary>
public interface IAuthBrowserOpener;
