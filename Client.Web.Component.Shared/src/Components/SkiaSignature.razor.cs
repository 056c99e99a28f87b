/*
 * Blazor component that captures a handwritten signature on a SkiaSharp canvas and can export it
 * as a PNG or load an earlier one. Pointer and touch handlers feed positions through GetNewPoint
 * into AddPoint, which keeps a sliding window of points, fits cubic Bezier segments with
 * CalculateCurveControlPoints and sets a width from a smoothed velocity. AddBezier samples each
 * segment into _drawQueue and invalidates the view. OnPaintSurface then drains the queue onto both
 * the visible surface and an off-screen bitmap, and that bitmap is what export, restore and resize
 * work on. Touch strokes draw only after a pointerdown has recorded an offset origin, because
 * touch positions are mapped through it.
 */
using System.Collections.Concurrent;
using Client.Web.Component.Shared.Misc;
using Client.Web.Component.Shared.Pages.Execution.Controls.Signature;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using SkiaSharp;
using SkiaSharp.Views.Blazor;

namespace Client.Web.Component.Shared.Components;

public partial class SkiaSignature : ComponentBase
{

    /// <summary>
    /// Raised from OnPaintSurface once per dequeued point, without awaiting the returned task.
    /// </summary>
    [Parameter]
    public EventCallback OnEdit { get; set; } // Invoked whenever a part of the signature has been drawn

    private bool _firstPaint = true;
    /// <summary>
    /// Set by RestoreSignatureFromStreamAsync so that the next paint draws the loaded bitmap
    /// instead of draining the queue; cleared once that paint has drawn it.
    /// </summary>
    private bool _restoreImage = false;
    /// <summary>
    /// Filled by the reference capture in BuildRenderTree and used only to call Invalidate, which
    /// triggers OnPaintSurface.
    /// </summary>
    private SKCanvasView _signatureCanvas;

    /// <summary>
    /// Until this is true, OnPaintSurface draws nothing, because its switch only has cases for
    /// true.
    /// </summary>
    private bool _canvasInitialized = false;
    /// <summary>
    /// Guards against OnPaintSurface re-entering itself; a skipped paint leaves queued points for
    /// the next one.
    /// </summary>
    private bool _painting = false;

    private SKCanvas? _innerCanvas = null;
    /// <summary>
    /// Off-screen copy of the signature; _innerCanvas draws into it, and it is what
    /// GetCanvasAsStream exports.
    /// </summary>
    private SKBitmap? _signatureBitmap = null;

    /// <summary>
    /// Filtered velocity and stroke width at the end of the previous segment, used as the start
    /// values for the next segment.
    /// </summary>
    private float _lastVelocity;
    private float _lastWidth;

    /// <summary>
    /// Last e.Info size seen. Both start at 0, so the first paint always counts as a size change.
    /// </summary>
    private int _lastCanvasWidth = 0;
    private int _lastCanvasHeight = 0;
    /// <summary>
    /// Bitmap that the next resize starts from; every drawing paint reassigns it to the current
    /// _signatureBitmap.
    /// </summary>
    private SKBitmap _originalSignature;

    /// <summary>
    /// Sliding window of recent stroke points; AddPoint keeps at most four, dropping back to three
    /// after each drawn segment.
    /// </summary>
    private readonly List<TimedPoint> _points = new();
    /// <summary>
    /// Sampled points with their widths, produced by AddBezier and consumed by OnPaintSurface.
    /// </summary>
    private readonly ConcurrentQueue<(SKPoint point, float width)> _drawQueue = new();

    private readonly SKPaint _paint = new SKPaint();

    private const int MinWidth = 1;
    private const int MaxWidth = 7;
    /// <summary>
    /// Weight of the newest velocity in the exponential smoothing; 0.1 keeps 90% of the previous
    /// value.
    /// </summary>
    private const float VelocityFilterWeight = 0.1f;
    /// <summary>
    /// While true, every pointer handler returns early so that it cannot touch an active touch
    /// stroke.
    /// </summary>
    private bool _isTouching;
    private bool _isPointer;

    /// <summary>
    /// Pointer start in element offset coordinates; touch start in page coordinates. Their
    /// difference maps touch positions into offset space.
    /// </summary>
    private Tuple<double, double>? _startPointerDown;
    private Tuple<double, double>? _startTouchDown;
    /// <summary>
    /// Pool of reusable TimedPoint objects; GetNewPoint takes from it and RecyclePoint returns to
    /// it.
    /// </summary>
    private readonly List<TimedPoint> _pointsCache = new();
    /// <summary>
    /// Single shared instances: CalculateCurveControlPoints returns the same object on every call,
    /// so a caller must read its points before calling it again.
    /// </summary>
    private readonly ControlTimedPoints _controlTimedPointsCached = new();
    private readonly CurveBezier _curveBezierCached = new();


    /// <summary>
    /// Renders a single SKCanvasView with the paint callback, all pointer and touch handlers and a
    /// reference capture; the sequence numbers must stay fixed and unique.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<SKCanvasView>(0);
        __builder.AddComponentParameter(1, "OnPaintSurface", (object)new global::System.Action<SKPaintSurfaceEventArgs>(OnPaintSurface));
        __builder.AddComponentParameter(2, "onpointerdown", (object)global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.PointerEventArgs>((object)this, new global::System.Action<global::Microsoft.AspNetCore.Components.Web.PointerEventArgs>(OnPointerDown)));
        __builder.AddComponentParameter(3, "onpointermove", (object)global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.PointerEventArgs>((object)this, new global::System.Action<global::Microsoft.AspNetCore.Components.Web.PointerEventArgs>(OnPointerMove)));
        __builder.AddComponentParameter(4, "onpointerup", (object)global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.PointerEventArgs>((object)this, new global::System.Action<global::Microsoft.AspNetCore.Components.Web.PointerEventArgs>(OnPointerUp)));
        __builder.AddComponentParameter(5, "onpointerleave", (object)global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.PointerEventArgs>((object)this, new global::System.Action<global::Microsoft.AspNetCore.Components.Web.PointerEventArgs>(OnPointerLeave)));
        __builder.AddComponentParameter(6, "onpointercancel", (object)global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.PointerEventArgs>((object)this, new global::System.Action<global::Microsoft.AspNetCore.Components.Web.PointerEventArgs>(OnPointerCancel)));
        __builder.AddComponentParameter(7, "ontouchstart", (object)global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.TouchEventArgs>((object)this, new global::System.Action<global::Microsoft.AspNetCore.Components.Web.TouchEventArgs>(OnTouchDown)));
        __builder.AddComponentParameter(8, "ontouchmove", (object)global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.TouchEventArgs>((object)this, new global::System.Action<global::Microsoft.AspNetCore.Components.Web.TouchEventArgs>(OnTouchMove)));
        __builder.AddComponentParameter(9, "ontouchend", (object)global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.TouchEventArgs>((object)this, new global::System.Action<global::Microsoft.AspNetCore.Components.Web.TouchEventArgs>(OnTouchUp)));
        // A cancelled touch resets state exactly like a lifted finger.
        __builder.AddComponentParameter(10, "ontouchcancel", (object)global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.TouchEventArgs>((object)this, new global::System.Action<global::Microsoft.AspNetCore.Components.Web.TouchEventArgs>(OnTouchUp)));
        __builder.AddComponentParameter(11, "IgnorePixelScaling", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
        __builder.AddComponentParameter(12, "class", (object)"signatureBackground");
        __builder.AddComponentReferenceCapture(13, (o) => { _signatureCanvas = (global::SkiaSharp.Views.Blazor.SKCanvasView)o; });
        __builder.CloseComponent();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Round caps make each DrawPoint a round dot whose diameter is the stroke width, so the
        // sampled points join into a smooth line.
        _paint.IsAntialias = true;
        _paint.StrokeWidth = MinWidth;
        _paint.Color = SKColors.Black;
        _paint.StrokeCap = SKStrokeCap.Round;
        _paint.StrokeJoin = SKStrokeJoin.Round;
        _signatureBitmap = null;
    }

    protected override void OnAfterRender(bool firstRender)
    {
        //if canvas initialized we can start paint...
        _canvasInitialized = true;
    }

    /// <summary>
    /// Only records the start position and enables pointer drawing; the first stroke point arrives
    /// with the first move.
    /// </summary>
    private void OnPointerDown(PointerEventArgs e)
    {
        _isPointer = true;
        _startPointerDown = new Tuple<double, double>(e.OffsetX, e.OffsetY);
    }


    private void OnPointerMove(PointerEventArgs e)
    {
        if (_isTouching)
            return;
        // No button is pressed, so the stroke is over even though no pointerup arrived.
        if (e.Buttons == 0)
        {
            // Pointer released via move after blur/button-release - finalize to avoid stale state
            EndPointerStroke();
            return;
        }
        if (_isPointer)
            AddPoint(GetNewPoint((float)e.OffsetX, (float)e.OffsetY));
    }

    private void OnPointerUp(PointerEventArgs e)
    {
        EndPointerStroke();
    }

    private void OnPointerLeave(PointerEventArgs e)
    {
        EndPointerStroke();
    }

    private void OnPointerCancel(PointerEventArgs e)
    {
        EndPointerStroke();
    }

    /// <summary>
    /// Idempotent reset of pointer drawing state.
    /// </summary>
    private void EndPointerStroke()
    {
        // Pointer events are ignored during a touch so that they cannot clear points of a touch
        // stroke; OnTouchUp resets touch state instead.
        if (_isTouching)
            return;
        _isPointer = false;
        _startPointerDown = null;
        _points.Clear();
        _pointsCache.Clear();
    }

    private void OnTouchDown(TouchEventArgs e)
    {
        _isTouching = true;
        _startTouchDown = new Tuple<double, double>(e.ChangedTouches[0].PageX, e.ChangedTouches[0].PageY);
    }

    /// <summary>
    /// Example: pointer start offset (10,20) and touch start page (110,220) give a shift of
    /// (100,200), so a move to page (115,230) becomes (15,30). Nothing is drawn if no pointerdown
    /// was recorded.
    /// </summary>
    private void OnTouchMove(TouchEventArgs e)
    {
        if (_isTouching && _startPointerDown != null && _startTouchDown != null)
        {
            // to normalize touch position
            AddPoint(GetNewPoint(
                (float)(e.ChangedTouches[0].PageX - (_startTouchDown.Item1 - _startPointerDown.Item1)!),
                (float)(e.ChangedTouches[0].PageY - (_startTouchDown.Item2 - _startPointerDown.Item2))!)
            );
        }
    }

    private void OnTouchUp(TouchEventArgs e)
    {
        _isTouching = false;
        _points.Clear();
        _pointsCache.Clear();
        _startPointerDown = null;
        _startTouchDown = null;
    }

    private void CheckIfFirstPaint(SKPaintSurfaceEventArgs e)
    {
        // Runs on the very first paint, and again after ClearCanvas has nulled the bitmap, so
        // clearing yields a fresh blank bitmap the size of the raw surface.
        if (_firstPaint || _signatureBitmap == null)
        {
            e.Surface.Canvas.Clear(SKColors.Transparent);
            if (_signatureBitmap == null)
            {
                _signatureBitmap = new SKBitmap(e.RawInfo.Width, e.RawInfo.Height, false);
                _originalSignature = _signatureBitmap;
                _innerCanvas = new SKCanvas(_signatureBitmap);
            }
            _firstPaint = false;
        }
    }

    private void OnPaintSurface(SKPaintSurfaceEventArgs e)
    {
        var canvasDimensionsChanged = false;
        // Size changes are detected on e.Info, while bitmaps are sized from e.RawInfo.
        if (_lastCanvasWidth != e.Info.Width || _lastCanvasHeight != e.Info.Height)
        {
            _lastCanvasWidth = e.Info.Width;
            _lastCanvasHeight = e.Info.Height;
            canvasDimensionsChanged = true;
        }

        CheckIfFirstPaint(e);

        // Ratio of the off-screen bitmap to the raw surface. It is 1 for a bitmap created here,
        // but a restored 600 px wide image on a 300 px surface gives 2, so x=100 lands at 200 in
        // the bitmap.
        var scaleByWidth = _innerCanvas == null ? 1 : _innerCanvas.LocalClipBounds.Width / e.RawInfo.Width;
        var scaleByHeight = _innerCanvas == null ? 1 : _innerCanvas.LocalClipBounds.Height / e.RawInfo.Height;

        var scaleWidth = e.Surface.Canvas.LocalClipBounds.Width / e.Info.Width;
        var scaleHeight = e.Surface.Canvas.LocalClipBounds.Height / e.Info.Height;


        if (_painting)
            return;
        _painting = true;
        switch (_canvasInitialized)
        {
            //get signature picture...
            case true when (_restoreImage || canvasDimensionsChanged) && _signatureBitmap != null:
                {
                    // Each resize starts from _originalSignature; it upsamples when the surface is
                    // at least as wide as the source and downsamples otherwise.
                    if (canvasDimensionsChanged && _originalSignature != null)
                    {
                        var samplingOptions = SKScalingHelper.GetSamplingOptions(e.RawInfo.Width >= _originalSignature.Width);
                        _signatureBitmap = _originalSignature.Resize(_originalSignature.Info.WithSize(e.RawInfo.Width, e.RawInfo.Height), samplingOptions);
                    }
                    e.Surface.Canvas.Clear(SKColors.Transparent);

                    var bitmap = SKImage.FromBitmap(_signatureBitmap!);
                    {
                        using var paint = new SKPaint();
                        paint.IsAntialias = true;
                        // Fits the bitmap inside the surface and centers it. For example, a
                        // 400x200 surface and an 800x200 bitmap give scale 0.5, a 400x100 target
                        // and a y offset of 50.
                        var scale = Math.Min(e.RawInfo.Width / (float)bitmap.Width, e.RawInfo.Height / (float)bitmap.Height);
                        var centerX = (e.RawInfo.Width - scale * bitmap.Width) / 2;
                        var centerY = (e.RawInfo.Height - scale * bitmap.Height) / 2;
                        var targetRect = new SKRect(centerX, centerY, centerX + scale * bitmap.Width, centerY + scale * bitmap.Height);
                        var samplingOptions = SKScalingHelper.GetSamplingOptions(e.RawInfo.Width >= bitmap.Width);
                        e.Surface.Canvas.DrawImage(bitmap, targetRect, samplingOptions, paint);
                        e.Surface.Canvas.Flush();
                        // Later strokes are drawn onto the restored or resized bitmap. Queued
                        // points are not drained in this case; they wait for the next paint.
                        _innerCanvas = new SKCanvas(_signatureBitmap);
                        _restoreImage = false;
                    }
                    break;
                }
            case true:
                {

                    if (_signatureBitmap != null)
                        _originalSignature = _signatureBitmap;

                    while (_drawQueue.TryDequeue(out var point))
                    {
                        _paint.StrokeWidth = point.width;
                        var inner = new SKPoint(point.point.X * scaleByWidth, point.point.Y * scaleByHeight);
                        var outer = new SKPoint(point.point.X * scaleWidth, point.point.Y * scaleHeight);

                        // On the surface the width is divided by the bitmap ratio, so strokes look
                        // the same on screen when the bitmap is larger than the surface.
                        _paint.StrokeWidth = point.width / scaleByWidth;
                        e.Surface.Canvas.DrawPoint(outer, _paint);
                        _paint.StrokeWidth = point.width;
                        _innerCanvas?.DrawPoint(inner, _paint);
                        OnEdit.InvokeAsync();
                    }
                    _innerCanvas?.Flush();
                    break;
                }
        }
        _painting = false;
    }

    public void ClearCanvas()
    {
        // Nulling the bitmap makes the next paint clear the surface and create a blank bitmap
        // through CheckIfFirstPaint.
        _points.Clear();
        _drawQueue.Clear();
        _signatureBitmap = null;
        _signatureCanvas?.Invalidate();
    }

    /// <summary>
    /// Pops a <see cref="TimedPoint"/> from the cache or creates a new one if the cache is empty
    /// </summary>
    /// <param name="x">The original X coordinate of touch/pointer position</param>
    /// <param name="y">The original Y coordinate of touch/pointer position</param>
    /// <returns>A used <see cref="TimedPoint"/> from the cache or new one</returns>
    private TimedPoint GetNewPoint(float x, float y)
    {
        var cacheSize = _pointsCache.Count;
        // Takes from the end of the pool so that removal does not shift the list.
        var point = cacheSize == 0 ? new TimedPoint() : _pointsCache[cacheSize - 1];
        if (cacheSize > 0)
            _pointsCache.RemoveAt(cacheSize - 1);
        return point.Set(x, y);
    }

    /// <summary>
    /// Adds a <see cref="TimedPoint"/> to the cache
    /// </summary>
    /// <param name="point">The <see cref="TimedPoint"/> to add</param>
    private void RecyclePoint(TimedPoint point)
    {
        _pointsCache.Add(point);
    }

    /// <summary>
    /// Collect point and generate curve for them
    /// </summary>
    /// <param name="point"></param>
    private void AddPoint(TimedPoint point)
    {
        _points.Add(point);

        // Trace: the first point is duplicated to give [p0,p0']; the next point gives three; the
        // one after gives four, and the segment p0'→p1 is drawn before p0 is dropped. Each segment
        // therefore joins the middle two of four points, and the segment into the newest point is
        // drawn only when the next one arrives.
        var cnt = _points.Count;
        if (cnt > 3)
        {
            // From (0,1,2) keep the control point on the far side of points[1]; from (1,2,3) keep
            // the one before points[2]. c2 must be read before the second call reuses the shared
            // result.
            var tmp = CalculateCurveControlPoints(_points[0], _points[1], _points[2]);
            var c2 = tmp.ControlPointTwo;
            RecyclePoint(tmp.ControlPointOne);
            tmp = CalculateCurveControlPoints(_points[1], _points[2], _points[3]);
            var c3 = tmp.ControlPointOne;
            RecyclePoint(tmp.ControlPointTwo);
            var curve = _curveBezierCached.Set(_points[1], c2, c3, _points[2]);
            var startPoint = curve.StartPoint;
            var endPoint = curve.EndPoint;

            var velocity = endPoint.VelocityFrom(startPoint);
            // A NaN velocity is treated as zero, which keeps NaN out of the filtered velocity and
            // every later width.
            velocity = float.IsNaN(velocity) ? 0.0f : velocity;
            // Example: previous 2 and new 12 give 0.1·12 + 0.9·2 = 3, so StrokeWidth returns
            // max(7/4, 1) = 1.75.
            velocity = VelocityFilterWeight * velocity + (1 - VelocityFilterWeight) * _lastVelocity;
            var newWidth = StrokeWidth(velocity);

            // Draw curve segment
            AddBezier(curve, _lastWidth, newWidth);

            _lastVelocity = velocity;
            _lastWidth = newWidth;

            RecyclePoint(_points[0]);
            _points.Remove(_points[0]);
            RecyclePoint(c2);
            RecyclePoint(c3);
        }
        else if (cnt == 1)
        {
            var firstPoint = _points[0];
            _points.Add(GetNewPoint(firstPoint.X, firstPoint.Y));
        }
    }

    private void AddBezier(CurveBezier curve, float startWidth, float endWidth)
    {
        var widthDelta = endWidth - startWidth;
        // A segment shorter than one unit gives zero steps, so nothing is queued and no repaint is
        // requested.
        var drawSteps = (float)Math.Floor(curve.Length());

        // t runs from 0 up to (n−1)/n, so the end point is not emitted here; the next segment
        // starts from it.
        for (var i = 0; i < drawSteps; i++)
        {
            // Calculate the Bezier (x, y) coordinate for this step.
            var t = i / drawSteps;
            var tt = t * t;
            var ttt = tt * t;
            var u = 1.0f - t;
            var uu = u * u;
            var uuu = uu * u;

            var x = uuu * curve.StartPoint.X;
            x += 3 * uu * t * curve.ControlPointOne.X;
            x += 3 * u * tt * curve.ControlPointTwo.X;
            x += ttt * curve.EndPoint.X;

            var y = uuu * curve.StartPoint.Y;
            y += 3 * uu * t * curve.ControlPointOne.Y;
            y += 3 * u * tt * curve.ControlPointTwo.Y;
            y += ttt * curve.EndPoint.Y;

            // The width eases in cubically: start 2, end 6 and t=0.5 give 2 + 0.125·4 = 2.5.
            var width = startWidth + ttt * widthDelta;
            _drawQueue.Enqueue((new SKPoint(x, y), width));
        }

        if (drawSteps > 0f)
        {
            _signatureCanvas?.Invalidate();
        }
    }

    private ControlTimedPoints CalculateCurveControlPoints(TimedPoint s1, TimedPoint s2, TimedPoint s3)
    {
        var dx1 = s1.X - s2.X;
        var dy1 = s1.Y - s2.Y;
        var dx2 = s2.X - s3.X;
        var dy2 = s2.Y - s3.Y;

        // Puts controls on a line parallel to m1–m2 through s2, split in the ratio of the two
        // chord lengths. Example: (0,0),(10,0),(10,10) gives k=0.5, cm=(7.5,2.5) and controls
        // (7.5,−2.5) and (12.5,2.5).
        var m1 = new TimedPoint().Set((s1.X + s2.X) / 2.0f, (s1.Y + s2.Y) / 2.0f);
        var m2 = new TimedPoint().Set((s2.X + s3.X) / 2.0f, (s2.Y + s3.Y) / 2.0f);

        var l1 = (float)Math.Sqrt(dx1 * dx1 + dy1 * dy1);
        var l2 = (float)Math.Sqrt(dx2 * dx2 + dy2 * dy2);

        var dxm = m1.X - m2.X;
        var dym = m1.Y - m2.Y;
        var k = l2 / (l1 + l2);
        // All three points equal makes 0/0; k=0 then puts cm on m2.
        if (float.IsNaN(k)) k = 0.0f;
        var cm = new TimedPoint().Set(m2.X + dxm * k, m2.Y + dym * k);

        var tx = s2.X - cm.X;
        var ty = s2.Y - cm.Y;

        return _controlTimedPointsCached.Set(GetNewPoint(m1.X + tx, m1.Y + ty), GetNewPoint(m2.X + tx, m2.Y + ty));
    }

    private float StrokeWidth(float velocity)
    {
        // Velocity 0 gives the maximum width of 7, and velocity 6 or more gives the minimum of 1.
        return Math.Max(MaxWidth / (velocity + 1), MinWidth);
    }

    /// <summary>
    /// Set the signature from a stream.
    /// </summary>
    public async Task RestoreSignatureFromStreamAsync(Func<Task<Stream>> source)
    {
        await using (var stream = await source())
        {
            // The stream is disposed right after decoding. The next paint draws this bitmap fitted
            // to the surface and makes it the drawing target.
            _signatureBitmap = SKBitmap.Decode(stream);
            _restoreImage = true;
            _signatureCanvas?.Invalidate();
        }
    }

    /// <summary>
    /// Gets a png of the current signature as a stream.
    /// </summary>
    /// <returns>A stream containing the image.</returns>
    public Stream GetCanvasAsStream()
    {
        // No bitmap exists before the first paint or between ClearCanvas and the next paint.
        if (_signatureBitmap == null)
            return Stream.Null;
        var bitmap = new SKBitmap(_signatureBitmap.Width, _signatureBitmap.Height, false);
        using var canvas = new SKCanvas(bitmap);
        // The bitmap is transparent where nothing was drawn, so it is composited onto white; the
        // PNG has the bitmap's pixel size.
        canvas.Clear(SKColors.White);
        canvas.DrawBitmap(_signatureBitmap, 0, 0);
        canvas.Flush();
        return bitmap.Encode(SKEncodedImageFormat.Png, 100).AsStream();
    }
}
