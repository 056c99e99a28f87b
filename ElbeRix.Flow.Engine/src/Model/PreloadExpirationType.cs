/*
 * The two kinds of expiration a preload resource configuration can carry.
 */
namespace ElbeRix.Flow.Engine.Model;

public enum PreloadExpirationType
{
    OnceADay,
    ByPeriod,
}
