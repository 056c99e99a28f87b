/*
 * Exception carrying a caller-supplied message about a missing required link start parameter.
 */
namespace Client.Core.Error;

public class LinkMissingRequiredStartParameterException : Exception
{
    public LinkMissingRequiredStartParameterException(string errorMessage) : base(errorMessage)
    {
    }
}
