/*
 * Turns a link value and its LinkType into a URI and opens it in a new tab through the navigation
 * manager.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Link;
using ElbeRix.Flow.Client.Presenter.Shared;
using Client.Web.Component.Shared.Misc;

namespace Client.Web.Component.Shared.Services;

public class LinkService : ILinkHandlingService
{
    private readonly INavigationManager _navigationManager;

    public LinkService(INavigationManager navigationManager)
    {
        _navigationManager = navigationManager;
    }

    public async void HandleLink(string uri, LinkType type)
    {
        // Addresses become a maps search query with each '|' replaced by a space. Phone and mail
        // values get tel: and mailto: prefixes. Unknown types pass through unchanged.
        var wellFormedUri = type switch
        {
            LinkType.Address => "https://maps.google.com/?q=" + uri.Replace('|', ' '),
            LinkType.Phone => "tel:" + uri,
            LinkType.Mail => "mailto:" + uri,
            LinkType.Http or LinkType.Https => HandleWebLink(uri),
            _ => uri
        };

        await _navigationManager.OpenNewTab(wellFormedUri);
    }

    private static string HandleWebLink(string uri)
    {
        if (!Uri.IsWellFormedUriString(uri, UriKind.Absolute) &&
            !uri.StartsWith(Uri.UriSchemeHttp + Uri.SchemeDelimiter, StringComparison.InvariantCultureIgnoreCase) &&
            !uri.StartsWith(Uri.UriSchemeHttps + Uri.SchemeDelimiter, StringComparison.InvariantCultureIgnoreCase))
        {
            uri = Uri.UriSchemeHttps + Uri.SchemeDelimiter + uri;
        }

        return uri;
    }
}
