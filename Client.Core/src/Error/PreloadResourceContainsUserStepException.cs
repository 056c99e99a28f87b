/*
 * Exception carrying a caller-supplied message when a preload resource contains a user step.
 */
namespace Client.Core.Error;

public class PreloadResourceContainsUserStepException : Exception
{
    public PreloadResourceContainsUserStepException(string message) : base(message)
    {
    }
}
