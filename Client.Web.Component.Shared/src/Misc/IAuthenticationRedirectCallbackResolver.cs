/*
 * Supplies the OpenID callback address as a string for authentication redirects.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Client.Web.Component.Shared.Misc;

public interface IAuthenticationRedirectCallbackResolver
{
    string GetOpenIdCallback();
}
