using System.Text.Json;
using System.Web;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Links;

/// <summary>
/// The link to an app that an address's query names: <c>orgid</c> and <c>appid</c> (both needed),
/// the app's version <c>appv</c> and package <c>packid</c>, and the versions of its components
/// <c>compv</c> (a JSON object of component id to version id), and a designer's diagnostic session <c>sessionid</c>. A part that is no id is left out; an
/// address without organisation or app is no link.
/// </summary>
public class LinkFactory
{
    public IMaybe<ILink> Create(Uri address)
    {
        var query = HttpUtility.ParseQueryString(address.Query);
        if (!Guid.TryParse(query.Get("orgid"), out var organization) || !Guid.TryParse(query.Get("appid"), out var app))
            return Actually.No<ILink>();
        var link = new Link(new AppId(app), Id(query.Get("appv")).Select(version => new AppVersion(version)),
            Id(query.Get("packid")).Select(package => new ApplicationPackageId(package)), ComponentVersions(query.Get("compv")), organization);
        return Id(query.Get("sessionid")).Match(session => new DiagnosticSessionLink(link, new DiagnosticSessionId(session)), () => (ILink)link).ToSome();
    }

    private static IMaybe<Guid> Id(string? text) => Guid.TryParse(text, out var id) ? id.ToSome() : Actually.No<Guid>();

    private static IMaybe<Dictionary<Guid, Guid>> ComponentVersions(string? json)
    {
        try
        {
            return json is null ? Actually.No<Dictionary<Guid, Guid>>() : JsonSerializer.Deserialize<Dictionary<Guid, Guid>>(json).ToMaybe();
        }
        catch (JsonException)
        {
            return Actually.No<Dictionary<Guid, Guid>>();
        }
    }

    private sealed record DiagnosticSessionLink(ILink Link, DiagnosticSessionId SessionId) : IDiagnosticSessionLink
    {
        public AppId AppId => Link.AppId;
        public IMaybe<AppVersion> AppVersion => Link.AppVersion;
        public IMaybe<ApplicationPackageId> AppPackageId => Link.AppPackageId;
        public IMaybe<Dictionary<Guid, Guid>> ComponentVersions => Link.ComponentVersions;
        public Guid OrganizationId => Link.OrganizationId;
    }

    private sealed record Link(AppId AppId, IMaybe<AppVersion> AppVersion, IMaybe<ApplicationPackageId> AppPackageId,
        IMaybe<Dictionary<Guid, Guid>> ComponentVersions, Guid OrganizationId) : ILink;
}
