/*
 * Retry policy for machine-step connectors that allows ten attempts, with per-attempt timeouts
 * rising steeply from a quarter second.
 */
namespace Client.Core;

public class DefaultMachineStepsConnectorRetryOptions : IConnectorRetryOptions
{
    public int MaxAttempts => 10;
    
    /// <summary>
    /// Zero or negative attempts map to 250 ms, attempt 4 gives 2.5 s, and attempt 10 or above
    /// falls to the 60 s default.
    /// </summary>
    public TimeSpan GetTimeoutTime(int attempt) => attempt switch
    {
        <= 0 => TimeSpan.FromMilliseconds(250),
        1 => TimeSpan.FromMilliseconds(500),
        2 => TimeSpan.FromMilliseconds(750),
        3 => TimeSpan.FromMilliseconds(1000),
        4 => TimeSpan.FromMilliseconds(2500),
        5 => TimeSpan.FromMilliseconds(5000),
        6 => TimeSpan.FromMilliseconds(10000),
        7 => TimeSpan.FromMilliseconds(15000),
        8 => TimeSpan.FromMilliseconds(30000),
        9 => TimeSpan.FromMilliseconds(45000),
        _ => TimeSpan.FromMilliseconds(60000)
    };
}
