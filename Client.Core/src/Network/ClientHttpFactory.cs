/*
 * Hands out HttpClients sharing one injected handler, ignoring the name; disposeHandler false
 * keeps that handler usable after any client is disposed.
 */
using System.Net.Http;

namespace Client.Core.Network;

public class ClientHttpFactory : IHttpClientFactory
{
    private readonly HttpMessageHandler _httpMessageHandler;

    public ClientHttpFactory(HttpMessageHandler httpMessageHandler)
    {
        _httpMessageHandler = httpMessageHandler;
    }
    
    public HttpClient CreateClient(string name)
    {
        return new HttpClient(_httpMessageHandler, disposeHandler: false);
    }
}
