/*
 * Exception carrying a caller-supplied message about app dependencies still downloading.
 */
namespace Client.Core.Error;

public class AppDependenciesIsDownloadingException : Exception
{
    public AppDependenciesIsDownloadingException(string errorMessage) : base(errorMessage)
    {
    }
}
