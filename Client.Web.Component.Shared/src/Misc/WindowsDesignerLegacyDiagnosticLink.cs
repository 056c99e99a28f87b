/*
 * Recognises diagnostic launch links by a "testbench" marker and turns their query string into an
 * ILink. The link names an organization and an app, and optionally an app version, a package and a
 * component version map. Parse is the only way to build an instance and picks one of three private
 * constructors by which optional values parse. Every link it creates is execute-only, so its user
 * type is Explorer.
 */
using System.Text.Json;
using System.Web;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Misc;

public class WindowsDesignerLegacyDiagnosticLink : ILink
{
    private const string DiagnosticModePrefix = "testbench";
    private readonly bool _isExecuteOnly;

    private WindowsDesignerLegacyDiagnosticLink(
        Guid organizationId,
        AppId appId,
        Maybe<AppVersion> appVersion,
        bool executeOnly)
    {
        OrganizationId = organizationId;
        AppId = appId;
        AppVersion = appVersion;
        AppPackageId = new Maybe<ApplicationPackageId>();
        _isExecuteOnly = executeOnly;
        ComponentVersions = Actually.No<Dictionary<Guid, Guid>>();
    }

    /// <summary>
    /// This constructor is used when a package id is present but no component versions were given.
    /// </summary>
    private WindowsDesignerLegacyDiagnosticLink(
        Guid organizationId,
        AppId appId,
        Maybe<AppVersion> appVersion,
        Maybe<ApplicationPackageId> packageId,
        bool executeOnly)
    {
        OrganizationId = organizationId;
        AppId = appId;
        AppVersion = appVersion;
        AppPackageId = packageId;
        _isExecuteOnly = executeOnly;
        ComponentVersions = Actually.No<Dictionary<Guid, Guid>>();
    }

    /// <summary>
    /// This constructor is used when component versions were supplied, and the map is wrapped as
    /// present.
    /// </summary>
    private WindowsDesignerLegacyDiagnosticLink(
        Guid organizationId,
        AppId appId,
        Maybe<AppVersion> appVersion,
        Maybe<ApplicationPackageId> packageId,
        Dictionary<Guid, Guid> componentVersions,
        bool executeOnly)
    {
        OrganizationId = organizationId;
        AppId = appId;
        AppVersion = appVersion;
        AppPackageId = packageId;
        ComponentVersions = componentVersions.ToSome();
        _isExecuteOnly = executeOnly;
    }

    public AppId AppId { get; }

    public IMaybe<AppVersion> AppVersion { get; }

    public IMaybe<ApplicationPackageId> AppPackageId { get; }

    public IMaybe<Dictionary<Guid, Guid>> ComponentVersions { get; }

    public Guid OrganizationId { get; }

    /// <summary>
    /// Returns Explorer for execute-only links and Normal otherwise.
    /// </summary>
    public UserType UserType => _isExecuteOnly ? UserType.Explorer : UserType.Normal;

    public static IMaybe<ILink> Parse(string uri)
    {
        // The marker may appear anywhere in the string, in any case.
        if (!uri.Contains(DiagnosticModePrefix, StringComparison.InvariantCultureIgnoreCase))
        {
            return Actually.No<WindowsDesignerLegacyDiagnosticLink>();
        }

        var parsedUri = new Uri(uri, UriKind.RelativeOrAbsolute);
        var query = HttpUtility.ParseQueryString(parsedUri.Query);
        var orgIdString = query.Get("orgid");
        var appIdString = query.Get("appid");
        // Organization and app ids are required, and a missing or malformed one yields no link.
        if (!TryParseGuid(orgIdString, out var orgId) || !TryParseGuid(appIdString, out var appId))
        {
            return Actually.No<WindowsDesignerLegacyDiagnosticLink>();
        }

        var appVersionString = query.Get("appv");
        var packageIdString = query.Get("packid");
        var isParsableAppVersion = TryParseGuid(appVersionString, out var appVersionGuid);
        var isParsablePackageId = TryParseGuid(packageIdString, out var appPackageId);

        var parsedComponentVersions = query.Get("compv");
        // Component versions are read only when a valid package id is present; otherwise compv is
        // ignored.
        if (parsedComponentVersions is not null && isParsablePackageId)
        {
            var decodedComponentVersions = HttpUtility.UrlDecode(parsedComponentVersions);
            try
            {
                // Deserialization uses the source-generated context. JSON that is not an object
                // with GUID keys and values throws, and the catch below returns no link.
                var componentVersions = JsonSerializer.Deserialize(
                    decodedComponentVersions,
                    ComponentVersionsJsonContext.Default.DictionaryGuidGuid);
                // When a package id is present, an app version is required too, and without one no
                // link is returned.
                return isParsableAppVersion
                    ? new WindowsDesignerLegacyDiagnosticLink(
                        orgId,
                        (AppId)appId,
                        new AppVersion(appVersionGuid),
                        new ApplicationPackageId(appPackageId),
                        componentVersions,
                        true).ToSome()
                    : Actually.No<WindowsDesignerLegacyDiagnosticLink>();
            }
            catch
            {
                return Actually.No<WindowsDesignerLegacyDiagnosticLink>();
            }
        }

        if (isParsablePackageId)
        {
            return isParsableAppVersion
                ? new WindowsDesignerLegacyDiagnosticLink(
                    orgId,
                    (AppId)appId,
                    new AppVersion(appVersionGuid),
                    new ApplicationPackageId(appPackageId),
                    true).ToSome()
                : Actually.No<WindowsDesignerLegacyDiagnosticLink>();
        }

        // Without a package id the app version is optional, and an unparsable appv leaves it
        // empty.
        return isParsableAppVersion
            ? new WindowsDesignerLegacyDiagnosticLink(
                orgId,
                (AppId)appId,
                new AppVersion(appVersionGuid),
                true).ToSome()
            : new WindowsDesignerLegacyDiagnosticLink(
                orgId,
                (AppId)appId,
                new Maybe<AppVersion>(),
                true).ToSome();
    }

    /// <summary>
    /// Only 36-character input is tried, so the hyphenated form is accepted and the braced and
    /// plain 32-digit forms are rejected. On failure the value is Guid.Empty.
    /// </summary>
    private static bool TryParseGuid(string? input, out Guid value)
    {
        value = Guid.Empty;
        if (input is null or { Length: not 36 } || !Guid.TryParse(input, out var parsedValue))
        {
            return false;
        }

        value = parsedValue;
        return true;
    }
}
