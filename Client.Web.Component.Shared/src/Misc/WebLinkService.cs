/*
 * Reads the browser's current address through a JavaScript module and parses it into a link. The
 * module is imported again on each call and disposed after its single getUrl call; a failed import
 * or a blank address gives no link.
 */
using Microsoft.JSInterop;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Impl.Links;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Misc;

public class WebLinkService
{
    private readonly IJSRuntime _runtime;
    private readonly UrlLinkParser _urlLinkParser;

    public WebLinkService(IJSRuntime runtime, UrlLinkParser urlLinkParser)
    {
        _runtime = runtime;
        _urlLinkParser = urlLinkParser;
    }
    
    public async Task<IMaybe<ILink>> GetLink()
    {
        if ((await _runtime.ImportModule("./_content/Client.Web.Component.Shared/Navigation.js")).TryGetValue(out var module))
        {
            await using IJSObjectReference _ = module;
            string? address = await module.InvokeAsync<string?>("getUrl");
            return Parse(address);
        }

        return new None<ILink>();
    }
    
    private IMaybe<ILink> Parse(string? address)
    {
        if (string.IsNullOrWhiteSpace(address))
        {
            return new None<ILink>();
        }

        // The legacy diagnostic format is tried before the general URL parser, so an address that
        // both accept becomes the legacy link.
        if (WindowsDesignerLegacyDiagnosticLink.Parse(address).TryGetValue(out ILink? wdLegacyDiagLink))
        {
            return new Some<ILink>(wdLegacyDiagLink);
        }
        
        if (_urlLinkParser.Parse(address).TryGetValue(out ILink? urlLink))
        {
            return new Some<ILink>(urlLink);
        }

        return new None<ILink>();
    }
}
