/*
 * Exception for a version content type that cannot be handled; its message ends with the rejected
 * value.
 */
namespace Engine.Parser;

public class VersionContentTypeNotSupportedException : Exception
{
    internal VersionContentTypeNotSupportedException(string contentTypeWithVersion)
        : base("The version content type is not supported: " + contentTypeWithVersion)
    {
    }
}
