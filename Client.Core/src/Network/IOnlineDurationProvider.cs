/*
 * Returns an online duration as a time span.
 */
namespace Client.Core.Network;

public interface IOnlineDurationProvider
{
    TimeSpan GetOnlineDuration();
}
