using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Links;

/// <summary>
/// A start argument that is a link of the client's own scheme (<c>nccloud://</c>, which the desktop
/// registers); any other argument (such as the designer's address) is none.
/// </summary>
public class RegistryLinkParser(LinkFactory linkFactory)
{
    public const string Scheme = "nccloud";

    public IMaybe<ILink> Parse(string? address) =>
        Uri.TryCreate(address?.Trim(), UriKind.Absolute, out var uri) && uri.Scheme == Scheme ? linkFactory.Create(uri) : Actually.No<ILink>();
}
