/*
 * Carries OAuth sign-in URL, state, verifier and private-session flag.
 */
namespace Client.Core.Authentication;

public readonly record struct OAuthConstructedInformation(string Url, string State, string Verifier, bool UsePrivateSession);
