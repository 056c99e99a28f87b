/*
 * Exception for a NavApp workflow that is not found; its message may be null.
 */
namespace Client.Core.Error;

public class NavAppWorkflowNotFoundException : Exception
{
    public NavAppWorkflowNotFoundException(string? message = null) : base(message)
    {
    }
}
