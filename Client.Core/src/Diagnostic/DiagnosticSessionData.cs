/*
 * Immutable records describing a loaded diagnostic session: the app, its version and package,
 * per-asset versions, start-parameter details, session flags, presentation metadata and breakpoint
 * steps. DiagnosticSessionDataFetcher builds them from the cloud response, wrapping raw values in
 * glossary identifier types.
 */
using Client.Glossary;

namespace Client.Core.Diagnostic;

// xml documentation isn't required for contracts, atleast i've been told so :(
#pragma warning disable CS1591

public record DiagnosticSessionData(
    OrganizationId OrganizationId,
    AppId          Id,
    AppVersion     VersionId,
    ApplicationPackageId PackageId,
    Dictionary<AppId, AppVersion> AssetVersions,
    bool           HasStartParameters,
    string         StartParameterExpression,
    bool           IsInbox,
    bool           IsComponent,
    bool           HasSuitcases,
    DiagnosticPresentation Presentation,
    List<StepInfo> Breakpoints);

public record AssetVersionInfo(
    AppVersion Version);

public record DiagnosticPresentation(
    string Title,
    string Icon,
    string Color,
    string SavedByUser,
    string SavedAt,
    string BasedOnVersion);

/// <summary>
/// A breakpoint is identified by its step id alone.
/// </summary>
public record StepInfo(
    StepId StepId);
