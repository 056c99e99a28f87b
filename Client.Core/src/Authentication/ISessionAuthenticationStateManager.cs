/*
 * Marker interface; it declares no members.
 */
namespace Client.Core.Authentication;

public interface ISessionAuthenticationStateManager
{
}
