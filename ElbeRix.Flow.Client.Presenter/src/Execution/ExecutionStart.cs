using Client.Glossary;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution;

/// <summary>
/// Which execution the execution view shows next, and the inbox app it belongs to, if any.
/// </summary>
public record ExecutionStartInfo(ExecutionId ExecutionId, IMaybe<AppVersionReference> InboxAppReference);

/// <summary>
/// A link the client was started with, to an app (and its version and package) of an organization.
/// </summary>
public interface ILink
{
    AppId AppId { get; }
    IMaybe<AppVersion> AppVersion { get; }
    IMaybe<ApplicationPackageId> AppPackageId { get; }
    IMaybe<Dictionary<Guid, Guid>> ComponentVersions { get; }
    Guid OrganizationId { get; }
}

/// <summary>
/// A link from the designer to one of its diagnostic sessions, which the server keeps.
/// </summary>
public interface IDiagnosticSessionLink : ILink
{
    DiagnosticSessionId SessionId { get; }
}
