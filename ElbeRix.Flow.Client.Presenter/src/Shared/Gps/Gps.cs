using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Shared.Gps;

/// <summary>
/// A position as the device reports it; altitude and accuracy (in metres) only where it knows them.
/// </summary>
public record GpsLocation(double Latitude, double Longitude, double? Altitude, double? Accuracy)
{
    public override string ToString() => FormattableString.Invariant($"{Latitude}, {Longitude}");
}

/// <summary>
/// The device's position service.
/// </summary>
public interface IGpsService
{
    /// <summary>
    /// The device's position, or none when it cannot be read within <paramref name="timeout"/> milliseconds.
    /// </summary>
    Task<IMaybe<GpsLocation>> GetGpsLocation(int timeout);
}
