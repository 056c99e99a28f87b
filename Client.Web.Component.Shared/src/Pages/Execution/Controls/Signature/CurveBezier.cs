/*
 * Stores the four timed points of a cubic Bezier segment, set together through a chainable Set,
 * and estimates the segment's length by sampling points along it with the cubic formula in Point.
 */
using System.Drawing;

namespace Client.Web.Component.Shared.Pages.Execution.Controls.Signature;

public class CurveBezier
{
    // The points that make up the curve
    public TimedPoint StartPoint { get; private set; }
    public TimedPoint ControlPointOne { get; private set; }
    public TimedPoint ControlPointTwo { get; private set; }
    public TimedPoint EndPoint { get; private set; }
    /// <summary>
    /// Number of samples taken along the curve in Length.
    /// </summary>
    private const int Steps = 10;

    public CurveBezier Set(TimedPoint startPoint, TimedPoint controlPointOne, TimedPoint controlPointTwo, TimedPoint endPoint)
    {
        StartPoint = startPoint;
        ControlPointOne = controlPointOne;
        ControlPointTwo = controlPointTwo;
        EndPoint = endPoint;
        return this;
    }

    // Compute the length of the curve
    public double Length()
    {
        // Starting at 1 means a curve whose four points coincide still reports length 1.
        double length = 1; // Default length (1) for circular dot
        double ax = 0, ay = 0, bx, by, distance;

        for (int i = 0; i < Steps; i++)
        {
            // With Steps at 10 the samples are t = 0, 0.1, up to 0.9; straight-line distances
            // between consecutive samples are summed.
            float t = i / (float)Steps;
            bx = Point(t, StartPoint.X, ControlPointOne.X, ControlPointTwo.X, EndPoint.X);
            by = Point(t, StartPoint.Y, ControlPointOne.Y, ControlPointTwo.Y, EndPoint.Y);

            // The first sample has no previous point, so it only seeds ax and ay.
            if (i > 0)
            {
                distance = bx - ax;
                double v2 = by - ay;
                length += Math.Sqrt((distance * distance) + (v2 * v2));
            }

            ax = bx;
            ay = by;
        }

        return length;
    }

    // The bezier formula for the given axis
    private static double Point(float t, float start, float c1, float c2, float end)
    {
        // Cubic Bernstein form: at t = 0 it returns start, at t = 1 end, and at t = 0.5 the
        // weights are 0.125, 0.375, 0.375 and 0.125.
        return (start * (1.0 - t) * (1.0 - t) * (1.0 - t))
               + (3.0 * c1 * (1.0 - t) * (1.0 - t) * t)
               + (3.0 * c2 * (1.0 - t) * t * t)
               + (end * t * t * t);
    }
}
