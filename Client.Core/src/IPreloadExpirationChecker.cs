/*
 * Checks preload expiry: whether any of a list has expired, as a state, and the expiry time of one
 * or the next among many, either possibly absent.
 */
using Client.Glossary;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Framework.Util;

namespace Client.Core;

public interface IPreloadExpirationChecker
{
    Task<PreloadExpirationState> HasAnyExpired(IReadOnlyList<(PreloadReference, PreloadResourceConfiguration)> referencesAndConfigurations);
    Task<IMaybe<DateTimeOffset>> GetExpirationTime(PreloadReference reference, PreloadResourceConfiguration configuration);
    Task<IMaybe<DateTimeOffset>> GetNextExpirationTime(IEnumerable<(PreloadReference, PreloadResourceConfiguration)> referencesAndConfigurations);
}
