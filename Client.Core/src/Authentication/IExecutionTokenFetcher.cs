/*
 * Acquires an execution token string for a package in a session, or an acquisition error.
 */
using Client.Core.Session;
using Client.Glossary;
using ElbeRix.Framework;

namespace Client.Core.Authentication;

internal interface IExecutionTokenFetcher
{
    Task<Result<string, ExecutionTokenAcquisitionError>> AcquireToken(SessionState session, ApplicationPackageId packageId, CancellationToken cancellationToken);
}
