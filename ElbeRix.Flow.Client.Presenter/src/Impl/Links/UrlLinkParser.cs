using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Links;

/// <summary>
/// The address of the web client's page, when it links to an app.
/// </summary>
public class UrlLinkParser(LinkFactory linkFactory)
{
    public IMaybe<ILink> Parse(string address) =>
        Uri.TryCreate(address, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            ? linkFactory.Create(uri)
            : Actually.No<ILink>();
}
