/*
 * Exception carrying a caller-supplied message when a preload resource has not been downloaded.
 */
namespace Client.Core.Error;

public class PreloadResourceNotDownloadedException(string errorMessage) : Exception(errorMessage)
{
}
