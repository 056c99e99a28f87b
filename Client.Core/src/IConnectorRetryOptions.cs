/*
 * Caps connector call attempts and gives each attempt's timeout.
 */
namespace Client.Core;

public interface IConnectorRetryOptions
{
    int MaxAttempts { get; }
    TimeSpan GetTimeoutTime(int attempt);
}
