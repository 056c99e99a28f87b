using Client.Core.Failures;
using Client.Glossary;
using ElbeRix.Framework;

namespace Client.Core.Diagnostic;

/// <summary>
/// Fetches the info of a diagnostic session from cloud.
/// </summary>
public interface IDiagnosticSessionDataFetcher {
    /// <summary>
    /// Requests and converts the data for the specified diagnostic session.
    /// </summary>
    /// <param name="sessionId">The id of the diagnostic session to load.</param>
    /// <returns>An <see cref="OperationFailure">operation failure</see> if the diagnostic session data fetching process fails.</returns>
    Task<Result<DiagnosticSessionData, OperationFailure>> Fetch(DiagnosticSessionId sessionId);
}
