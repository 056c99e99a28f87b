/*
 * Exception carrying a caller-supplied message about a mismatched link starting parameter.
 */
namespace Client.Core.Error;

public class LinkStartingParameterMismatchedException : Exception
{
    public LinkStartingParameterMismatchedException(string errorMessage) : base(errorMessage)
    {
    }
}
