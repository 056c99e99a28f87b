using System.Diagnostics.CodeAnalysis;

namespace Client.Core.Authentication;

/// <summary>
/// Response.
/// </summary>
public readonly struct InteractiveAuthenticationResponse
{
    private readonly string _error;
    private readonly bool _success;

    /// <summary>
    /// The error message is stored only on failure; a success always carries a null error.
    /// </summary>
    private InteractiveAuthenticationResponse(bool success, string errorMessage)
    {
        _success = success;
        _error = errorMessage;
    }

    /// <summary>
    /// Creates a successful response.
    /// </summary>
    /// <returns>A result.</returns>
    public static InteractiveAuthenticationResponse Success()
    {
        return new InteractiveAuthenticationResponse(true, null);
    }

    /// <summary>
    /// Failure.
    /// </summary>
    /// <param name="errorMessage">Error message.</param>
    /// <returns>A failed response.</returns>
    public static InteractiveAuthenticationResponse Failure(string errorMessage)
    {
        return new InteractiveAuthenticationResponse(false, errorMessage);
    }

    /// <summary>
    /// Determines whether the authentication succeeded.
    /// </summary>
    /// <param name="error">The error message when the authentication failed.</param>
    /// <returns>A bool.</returns>
    public bool IsSuccess([NotNullWhen(false)] out string error)
    {
        if (_success)
        {
            error = null;
            return true;
        }

        error = _error;
        return false;
    }
}
