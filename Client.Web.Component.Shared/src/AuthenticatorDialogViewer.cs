using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Login.Oidc;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;
using Client.Web.Component.Shared.Pages.Dialogs;

namespace Client.Web.Component.Shared;

/// <summary>
/// Asks the user to sign in again in an <see cref="AuthenticateDialog"/>; the task ends with the
/// sign-in's outcome, or a failure when the user cancels.
/// </summary>
public class AuthenticatorDialogViewer(IDialogService dialogService, ITranslatedStringsResolver translatedStringsResolver)
{
    public async Task<IEither<OidcLoginResult, OidcLoginFailure>> Show(Func<Task<IEither<OidcLoginResult, OidcLoginFailure>>> authenticate)
    {
        var completionSource = new TaskCompletionSource<IEither<OidcLoginResult, OidcLoginFailure>>();
        var parameters = new DialogParameters
        {
            { "Authenticate", authenticate },
            { "AuthenticationTranslations", translatedStringsResolver.Resolve<IInteractiveAuthenticationStrings>() },
            { "AuthenticateCompletionSource", completionSource },
            { "CustomStyle", "z-index: 2001;" }
        };
        // Only the dialog's buttons end it, so the outcome always reaches the completion source.
        var options = new DialogOptions { NoHeader = true, BackdropClick = false, CloseOnEscapeKey = false };

        await dialogService.ShowAsync<AuthenticateDialog>(string.Empty, parameters, options);
        return await completionSource.Task;
    }
}
