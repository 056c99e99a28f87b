/*
 * Gets a versioned execution token per session and package, and refreshes one given the token that
 * was rejected; both yield a token or an acquisition error.
 */
using Client.Core.Session;
using Client.Glossary;
using ElbeRix.Framework;

namespace Client.Core.Authentication;

internal interface IExecutionTokenManager
{
    Task<Result<VersionedExecutionToken, ExecutionTokenAcquisitionError>> GetToken(SessionState sessionState, ApplicationPackageId packageId, CancellationToken cancellationToken);
    Task<Result<VersionedExecutionToken, ExecutionTokenAcquisitionError>> RefreshToken(SessionState sessionState, ApplicationPackageId packageId, VersionedExecutionToken rejectedToken, CancellationToken cancellationToken);
}
