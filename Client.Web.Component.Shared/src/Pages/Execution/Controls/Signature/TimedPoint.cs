namespace Client.Web.Component.Shared.Pages.Execution.Controls.Signature;

// A point that also contains time data. Used for calculating velocity.
public class TimedPoint
{
    // Coordinates of the point
    public float X { get; private set; }
    public float Y { get; private set; }

    // Timestamp of the point
    private long Tick { get; set; }

    public TimedPoint Set(float x, float y)
    {
        X = x;
        Y = y;
        // The timestamp is taken when Set runs, not when the input event happened, so velocity
        // depends on when points are recorded.
        Tick = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        return this;
    }

    // The velocity computed from this point and a previous point
    public float VelocityFrom(TimedPoint start)
    {
        // Velocity is in pixels per millisecond. Two points stamped in the same millisecond are
        // treated as one millisecond apart so the result stays finite.
        long elapsed = Tick - start.Tick;
        return DistanceTo(start) / (elapsed == 0 ? 1 : elapsed);
    }

    private float DistanceTo(TimedPoint point)
    {
        return (float)Math.Sqrt(Math.Pow(point.X - X, 2) + Math.Pow(point.Y - Y, 2));
    }
}
