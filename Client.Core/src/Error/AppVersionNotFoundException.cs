/*
 * Exception for an app version that is not found; its message may be null.
 */
namespace Client.Core.Error;

public class AppVersionNotFoundException : Exception
{
    public AppVersionNotFoundException(string? message = null) : base(message)
    {

    }
}
