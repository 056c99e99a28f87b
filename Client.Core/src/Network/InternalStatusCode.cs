namespace Client.Core.Network;

/// <summary>
/// Values of the <c>X-Code</c> response header, by name.
/// </summary>
public enum InternalStatusCode
{
    RequiresUserAuthenticationInteraction,
    UserAuthenticationInteractionAccessDenied,
    UserAuthenticationInteractionForbidden,
    UserAuthenticationInteractionNoLongerRequired,
}
