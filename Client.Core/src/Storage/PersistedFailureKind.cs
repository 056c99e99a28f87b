/*
 * Enumerates six stored failure categories, from known reasons to unexpected failures.
 */
namespace Client.Core.Storage;

public enum PersistedFailureKind
{
    Known,
    ConnectorReported,
    ServerReported,
    AppDesignFailed,
    AssertionFailed,
    Unexpected
}
