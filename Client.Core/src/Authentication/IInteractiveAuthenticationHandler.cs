/*
 * Each flow yields its result or a string describing the failure. Basic, OpenID and OAuth sign-ins
 * take their contract, and OpenID and OAuth also take a flag to skip the user's confirmation and
 * an optional login hint. RefreshOpenIdAsync renews an OpenID sign-in from a refresh token under
 * the same contract.
 */
using Client.Core.Contract;
using Client.Core.Login;
using ElbeRix.Framework;
using ElbeRix.Framework.Util;

namespace Client.Core.Authentication;

/// <summary>
/// The platform's side of a connector sign-in: the prompts, the browser flows and the messages.
/// </summary>
public interface IInteractiveAuthenticationHandler
{
    bool SupportsInteractiveAuthentication { get; }
    void PostSuccessMessage(string displayName);
    void PostErrorMessage(string displayName);
    /// <summary>
    /// Given the failure text when there is one, answers whether the user wants another attempt.
    /// </summary>
    Task<bool> AskUserForRetry(string displayName, IMaybe<string> failure);
    Task<Result<InteractiveBaseAuthResult, string>> AuthenticateBasicAsync(BasicInteractiveAuthenticationContract contract);
    Task<Result<OpenIdAuthenticationResult, string>> AuthenticateOpenIdAsync(OpenIdInteractiveAuthenticationContract contract, bool skipUserConfirmation, IMaybe<string> loginHint);
    Task<Result<OpenIdAuthenticationResult, string>> RefreshOpenIdAsync(RefreshToken refreshToken, OpenIdInteractiveAuthenticationContract contract);
    Task<Result<InteractiveOAuthResult, string>> AuthenticateOAuthAsync(OAuthInteractiveAuthenticationContract contract, bool skipUserConfirmation, IMaybe<string> loginHint);
}
