/*
 * Turns the internal status code carried in a connector response's headers into an error handler.
 * GetHandler returns nothing when the header is absent or its first value does not parse as an
 * InternalStatusCode. Otherwise CreateHandler maps the code to a handler. The four
 * user-authentication codes get handlers that share the injected interactive authentication
 * service. Any other parsed code gets an UnknownConnectorErrorHandler.
 */
using Client.Core.Authentication;
using ElbeRix.Framework.Util;
using System.Net.Http.Headers;

namespace Client.Core.Network;

public class ConnectorErrorHandlerFactory : IConnectorErrorHandlerFactory
{
    private const string InternalStatusCodeHeader = "X-Code";

    private readonly IInteractiveAuthenticationService _interactiveAuthenticationService;

    public ConnectorErrorHandlerFactory(IInteractiveAuthenticationService interactiveAuthenticationService)
    {
        _interactiveAuthenticationService = interactiveAuthenticationService;
    }

    public IMaybe<InternalConnectorErrorHandler> GetHandler(HttpHeaders headers)
    {
        if (!headers.TryGetValues(InternalStatusCodeHeader, out var values))
            return Actually.No<InternalConnectorErrorHandler>();
        // Only the first header value is used; an empty value list gives null, which fails to
        // parse. Enum.TryParse also accepts numeric text, so an undefined number still parses and
        // falls to the unknown handler.
        if (!Enum.TryParse<InternalStatusCode>(values.FirstOrDefault(), out var internalStatusCode))
            return Actually.No<InternalConnectorErrorHandler>();
        
        return CreateHandler(internalStatusCode).ToMaybe();
    }
    
    private InternalConnectorErrorHandler CreateHandler(InternalStatusCode internalStatusCode)
    {
        // AccessDenied and Forbidden both map to the token-failure handler, which keeps the
        // original code so it can tell them apart.
        return internalStatusCode switch
        {
            InternalStatusCode.RequiresUserAuthenticationInteraction => new UserAuthConnectorHandler(
                internalStatusCode,_interactiveAuthenticationService),
            InternalStatusCode.UserAuthenticationInteractionAccessDenied => new TokenFailureConnectorHandler(
                internalStatusCode, _interactiveAuthenticationService),
            InternalStatusCode.UserAuthenticationInteractionForbidden => new TokenFailureConnectorHandler(
                internalStatusCode, _interactiveAuthenticationService),
            InternalStatusCode.UserAuthenticationInteractionNoLongerRequired =>  new TokenNotRequiredConnectorHandler(
                internalStatusCode, _interactiveAuthenticationService),
            _ => new UnknownConnectorErrorHandler(internalStatusCode)
        };
    }
}
