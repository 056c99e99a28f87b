/*
 * Holds a pair of timed control points, set together by Set, which returns the same instance for
 * chaining.
 */
namespace Client.Web.Component.Shared.Pages.Execution.Controls.Signature;

public class ControlTimedPoints
{
    public TimedPoint ControlPointOne { get; private set; }
    public TimedPoint ControlPointTwo { get; private set; }

    public ControlTimedPoints Set(TimedPoint c1, TimedPoint c2)
    {
        ControlPointOne = c1;
        ControlPointTwo = c2;

        return this;
    }
}
