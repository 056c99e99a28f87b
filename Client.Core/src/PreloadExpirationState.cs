/*
 * Whether preload data has expired and, if so, whether its use is still allowed.
 */
namespace Client.Core;

public enum PreloadExpirationState
{
    NotExpired,
    ExpiredButAllowed,
    Expired,
}
