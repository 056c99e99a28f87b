namespace Client.Core.Authentication;

/// <summary>
/// Classifies why an Execution Token could not be acquired.
/// </summary>
internal enum ExecutionTokenAcquisitionError
{
    /// <summary>
    /// Authentication must be refreshed before a token can be acquired.
    /// </summary>
    AuthenticationRequired,

    /// <summary>
    /// The target runtime environment could not be selected.
    /// </summary>
    EnvironmentSelectionFailed,

    /// <summary>
    /// The session does not identify an authenticated user.
    /// </summary>
    UserUnavailable,

    /// <summary>
    /// The session identifies an invalid requested application package transition.
    /// </summary>
    InvalidPackageTransition,

    /// <summary>
    /// The token was rejected as unauthorized or forbidden.
    /// </summary>
    Unauthorized,

    /// <summary>
    /// The token service returned a status that indicates environment selection should be retried.
    /// </summary>
    EnvironmentSelectionStatusRejected,

    /// <summary>
    /// The token response was malformed.
    /// </summary>
    Malformed,

    /// <summary>
    /// The token or relevant authentication token expired.
    /// </summary>
    Expired,

    /// <summary>
    /// The environment does not support execution tokens.
    /// </summary>
    EnvironmentUnsupported,

    /// <summary>
    /// The token service could not be reached.
    /// </summary>
    ServiceUnavailable,

    /// <summary>
    /// The token operation timed out.
    /// </summary>
    Timeout,

    /// <summary>
    /// The token service rate limited the request.
    /// </summary>
    RateLimited,

    /// <summary>
    /// The session changed while token acquisition was still in progress.
    /// </summary>
    SessionChanged,
}
