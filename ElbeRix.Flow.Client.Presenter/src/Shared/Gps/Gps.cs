namespace ElbeRix.Flow.Client.Presenter.Shared.Gps;

public record GpsLocation(double Latitude, double Longitude)
{
    public override string ToString() => FormattableString.Invariant($"{Latitude}, {Longitude}");
}

/// <summary>
/// The device's position service.
/// </summary>
public interface IGpsService
{
}
