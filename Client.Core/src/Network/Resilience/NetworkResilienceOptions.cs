/*
 * Immutable retry timing settings whose defaults give a four-minute retry window, backoff delays
 * from one up to thirty seconds, and a thirty-second connection timeout; init setters allow
 * with-expressions starting from Default.
 */
using System;

namespace Client.Core.Network.Resilience
{
    public sealed record NetworkResilienceOptions
    {
        public static NetworkResilienceOptions Default { get; } = new NetworkResilienceOptions();

        public TimeSpan MaxElapsedTime { get; init; } = TimeSpan.FromMinutes(4);

        public TimeSpan InitialDelay { get; init; } = TimeSpan.FromSeconds(1);

        public TimeSpan MaxDelay { get; init; } = TimeSpan.FromSeconds(30);

        public TimeSpan ConnectionTimeout { get; init; } = TimeSpan.FromSeconds(30);
    }
}
