/*
 * Turns a developer diagnostic web link into start information for a diagnostic session, or into
 * nothing. A non-developer link or a missing session state yields nothing without any message. A
 * link for another organization, or a session that is not dev, shows a translated message dialog
 * and yields nothing. Otherwise the link's optional fields pick one of three start-info types: the
 * full variant, the versioned variant, or the app-id-only variant. Component versions without
 * their required companions show a malformed-link message instead.
 */
using Client.Core.Session;
using Client.Glossary;
using Client.Web.Component.Shared.Misc;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Diagnostic;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Login;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Services;

public class LegacyDiagnosticLinkHandler
{
    private readonly IMaybe<ISessionStateReader> _sessionStateReader;
    private readonly IDialogViewer _dialogViewer;
    private readonly ITranslatedStringsResolver _translatedStringsResolver;

    public LegacyDiagnosticLinkHandler(IMaybe<ISessionStateReader> sessionStateReader, IDialogViewer dialogViewer, ITranslatedStringsResolver translatedStringsResolver)
    {
        _sessionStateReader = sessionStateReader;
        _dialogViewer = dialogViewer;
        _translatedStringsResolver = translatedStringsResolver;
    }

    public IMaybe<ILegacyDiagnosticStartInfo> StartDiagnosticModeSession(WindowsDesignerLegacyDiagnosticLink webLink)
    {
        // Bind chains the optional reader to its optional state, so a state exists only when a
        // reader was injected and it returned one.
        if (webLink.UserType != UserType.Developer || !_sessionStateReader.Bind(x => x.GetState()).TryGetValue(out var state))
        {
            return Actually.No<ILegacyDiagnosticStartInfo>();
        }
        // The organization check runs before the dev check, so a link for another organization
        // gets that message even when the session is not dev.
        if (state.CustomerEnvironment.Organization != webLink.OrganizationId)
        {
            _dialogViewer.ShowMessageDialog(_translatedStringsResolver.Resolve<IDiagnosticModeStrings>().AppIsInADifferentOrganizationText, Actually.No<string>(), Actually.No<IStartableCommand>());
            return Actually.No<ILegacyDiagnosticStartInfo>();
        }

        if (!state.IsDev())
        {
            _dialogViewer.ShowMessageDialog(_translatedStringsResolver.Resolve<IDiagnosticModeStrings>().InDevSwitchToLaunchAppText, Actually.No<string>(), Actually.No<IStartableCommand>());
            return Actually.No<ILegacyDiagnosticStartInfo>();
        }

        // Component versions need both the app version and the package id. If either is missing,
        // the link counts as malformed and nothing starts.
        if (webLink.ComponentVersions.TryGetValue(out var componentVersions))
        {
            if (webLink.AppVersion.TryGetValue(out var appVersion) &&
                webLink.AppPackageId.TryGetValue(out var appPackageId))
            {
                // Casts each entry's key to AppId and its value to AppVersion to build the asset
                // version map.
                var assetVersions =
                    componentVersions.ToDictionary(x => (AppId)x.Key, x => (AppVersion)x.Value);

                return new LegacyDiagnosticAppWithParametersStartInfo(webLink.AppId, appVersion, appPackageId,
                        assetVersions)
                    .ToSome<ILegacyDiagnosticStartInfo>();
            }

            _dialogViewer.ShowMessageDialog(_translatedStringsResolver.Resolve<IDiagnosticModeStrings>().TryToStartDiagnosticWithMalformedLinkText, Actually.No<string>(), Actually.No<IStartableCommand>());

            return Actually.No<ILegacyDiagnosticStartInfo>();
        }

        // This step is reached only without component versions. Here an app version alone selects
        // the versioned start info, and any package id is ignored.
        if (webLink.AppVersion.TryGetValue(out var startVersion))
        {
            return new LegacyDiagnosticAppOrInboxWithVersionStartInfo(webLink.AppId, startVersion)
                .ToSome<ILegacyDiagnosticStartInfo>();
        }

        // Used when the link has neither component versions nor an app version.
        return new LegacyDiagnosticAppOrInboxStartInfo(webLink.AppId)
            .ToSome<ILegacyDiagnosticStartInfo>();
    }
}

public record struct LegacyDiagnosticAppOrInboxStartInfo(AppId AppId) : ILegacyDiagnosticStartInfo;

public record struct LegacyDiagnosticAppOrInboxWithVersionStartInfo(AppId AppId, AppVersion AppVersion) : ILegacyDiagnosticStartInfo;

/// <summary>
/// Unlike the two record structs, this is a record class that holds the dictionary built from the
/// link's component versions.
/// </summary>
public record LegacyDiagnosticAppWithParametersStartInfo(AppId AppId, AppVersion AppVersion, ApplicationPackageId PackageId, Dictionary<AppId, AppVersion> AssetVersions) : ILegacyDiagnosticStartInfo;
