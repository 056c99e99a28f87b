/*
 * Decides whether stored preload resources have expired and when the next expiry falls. Each
 * public method reads the preload state collection, takes the LatestWhen time stored for each
 * reference and turns it into an expiry instant according to the configuration's expiration type.
 * That instant is then compared with the local time from the injected TimeProvider. References
 * with no stored state are never reported as expired and never yield an expiry time.
 */
using Client.Core.Storage;
using Client.Glossary;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Framework.Util;

namespace Client.Core;

public class PreloadExpirationChecker : IPreloadExpirationChecker
{
    private readonly IPreloadStorageProvider _preloadStorageProvider;

    private readonly TimeProvider _timeProvider;

    public PreloadExpirationChecker(
        IPreloadStorageProvider preloadStorageProvider,
        TimeProvider timeProvider)
    {
        _preloadStorageProvider = preloadStorageProvider;
        _timeProvider = timeProvider;
    }

    public async Task<PreloadExpirationState> HasAnyExpired(IReadOnlyList<(PreloadReference, PreloadResourceConfiguration)> referencesAndConfigurations)
    {
        // When the read yields no collection, the second callback reports NotExpired, so an empty
        // store never blocks use of preloaded data.
        return (await _preloadStorageProvider.GetPreloadStateStorage().ReadStateCollection())
            .Match(stateCollection =>
            {
                // Only references with a stored state are tested, and the result is
                // ExpiredButAllowed only when every expired entry sets AllowExpired.
                var expired = referencesAndConfigurations.Where(x =>
                        stateCollection.PreloadStates.TryGetValue(x.Item1, out var c) && IsExpired(c.LatestWhen, x.Item2)).ToList();
                if (expired.Count == 0)
                {
                    return PreloadExpirationState.NotExpired;
                }

                // A single expired resource whose configuration disallows expired data is enough to
                // report Expired for the whole set.
                if (!expired.All(x => x.Item2.AllowExpired))
                {
                    return PreloadExpirationState.Expired;
                }

                return PreloadExpirationState.ExpiredButAllowed;
            }, () => PreloadExpirationState.NotExpired);
    }

    public async Task<IMaybe<DateTimeOffset>> GetExpirationTime(PreloadReference reference, PreloadResourceConfiguration configuration)
    {
        // Having no collection, or no state for this reference, gives an empty result because
        // there is no processing time to start from.
        if (!(await _preloadStorageProvider.GetPreloadStateStorage().ReadStateCollection()).TryGetValue(out var stateCollection) ||
            !stateCollection.PreloadStates.TryGetValue(reference, out var state))
        {
            return new None<DateTimeOffset>();
        }

        var timeOfProcessed = state.LatestWhen;
        
        return new Some<DateTimeOffset>(GetExpirationTime(configuration, timeOfProcessed));
    }

    public async Task<IMaybe<DateTimeOffset>> GetNextExpirationTime(IEnumerable<(PreloadReference, PreloadResourceConfiguration)> referencesAndConfigurations)
    {
        if (!(await _preloadStorageProvider.GetPreloadStateStorage().ReadStateCollection()).TryGetValue(out var stateCollection))
        {
            return new None<DateTimeOffset>();
        }

        DateTimeOffset? earliestExpirationTime = null;
        var now = _timeProvider.GetLocalNow();
        
        foreach (var (reference, configuration) in referencesAndConfigurations)
        {
            if (stateCollection.PreloadStates.TryGetValue(reference, out var state))
            {
                var expirationTime = GetExpirationTime(configuration, state.LatestWhen);
                
                // Only consider future expirations
                if (expirationTime < now)
                {
                    continue;
                }

                if (earliestExpirationTime == null || earliestExpirationTime.Value > expirationTime)
                {
                    earliestExpirationTime = expirationTime;
                }
            }
        }

        return Actually.FromNullable(earliestExpirationTime);
    }

    /// <summary>
    /// For OnceADay, the expiry is the last millisecond of the processing day in that timestamp's
    /// offset: processed at 14:30 gives 23:59:59.999 the same day. For ByPeriod, processed at 10:00
    /// with a six-hour ExpirationTime gives 16:00. Any other type throws, and the exception leaves
    /// the public methods.
    /// </summary>
    private static DateTimeOffset GetExpirationTime(PreloadResourceConfiguration configuration, DateTimeOffset timeOfProcessed)
    {
        return configuration.PreloadExpirationType switch
        {
            PreloadExpirationType.OnceADay => GetMidnight(timeOfProcessed).AddMilliseconds(-1),
            PreloadExpirationType.ByPeriod => timeOfProcessed + configuration.ExpirationTime,
            _ => throw new ArgumentOutOfRangeException($"Unknown expiration type: {configuration.PreloadExpirationType}")
        };
    }

    /// <summary>
    /// Moves one day forward and drops the time of day, keeping the offset, which gives the start
    /// of the following day.
    /// </summary>
    private static DateTimeOffset GetMidnight(DateTimeOffset date)
    {
        var d = date.AddDays(1);

        return new DateTimeOffset(d.Year, d.Month, d.Day, 0, 0, 0, d.Offset);
    }

    private bool IsExpired(DateTimeOffset timeOfProcessed, PreloadResourceConfiguration configuration)
    {
        var expirationTime = GetExpirationTime(configuration, timeOfProcessed);
        var now = _timeProvider.GetLocalNow();
        
        // DateTimeOffset comparison uses the absolute instant, so differing offsets between the
        // stored time and the local clock do not skew the result.
        return expirationTime < now;
    }
}
