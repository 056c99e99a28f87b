/*
 * Keeps the device's position in the control's variable as a record and refreshes it on request.
 * The tap action marks the view busy, asks the GPS service for a location with a ten-second
 * timeout, writes any location found into Value, then shows the held position with its text.
 * `Held` rebuilds the position from Value on every read, so the view, validation and
 * initialisation all see the last record written. Initialisation hands the service to the view
 * only while nothing is held.
 */
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Gps;
using ElbeRix.Flow.Client.Presenter.Shared.Gps;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// The device's position: its variable is the record <c>{latitude, longitude, altitude, accuracy}</c>
/// (altitude and accuracy null where the device does not know them). A control that holds no
/// position yet asks the device as soon as it is shown, and again whenever the user taps it; a
/// request that finds none keeps the position held before.
/// </summary>
public sealed class GpsPresenter : ControlPresenter<IGpsView>, IGpsPresenter
{
    /// <summary>
    /// Passed to `GetGpsLocation` as the request's timeout: 10,000 ms is ten seconds.
    /// </summary>
    private const int TimeoutMilliseconds = 10_000;
    private readonly IGpsService _gpsService;
    private readonly IGpsStrings _gpsStrings;
    private readonly IUserStepStrings _strings;

    public GpsPresenter(ControlContext context, IGpsService gpsService, IGpsStrings gpsStrings, IUserStepStrings strings) : base(context)
    {
        _gpsService = gpsService;
        _gpsStrings = gpsStrings;
        _strings = strings;
        OnRequestGpsUpdate = context.Actions.Create(async () =>
        {
            await View.Show(view => view.UpdateBusyness(true));
            try
            {
                var found = await gpsService.GetGpsLocation(TimeoutMilliseconds);
                // Only a found location overwrites Value, so a failed request leaves the earlier
                // record, and `Held`, as they were.
                found.IfSome(location => Value = Written(location));
                // When nothing is found, the previously held position is still passed, but with
                // the not-found text instead of its accuracy.
                await View.Show(view => view.UpdateLocation(Held, found.IsSome() ? Text(Held) : gpsStrings.NotFound));
            }
            finally
            {
                // Runs even if the request throws, so the view is never left busy.
                await View.Show(view => view.UpdateBusyness(false));
            }
        });
    }

    public PresenterAction OnRequestGpsUpdate { get; }

    /// <summary>
    /// Latitude and longitude must both be numbers; altitude and accuracy are optional. For
    /// example, {52.5, 13.4, null, 7.6} gives a location with altitude null and accuracy 7.6.
    /// </summary>
    private IMaybe<GpsLocation> Held => Value.Field("latitude").IsNumber(out var latitude) && Value.Field("longitude").IsNumber(out var longitude)
        ? new GpsLocation((double)latitude, (double)longitude, Optional(Value.Field("altitude")), Optional(Value.Field("accuracy"))).ToSome()
        : Actually.No<GpsLocation>();

    public override T Select<T>(IControlMapper<T> mapper) => mapper.Gps(this);

    public override Task<bool> Validate() => Given(Held.IsNone(), _strings);

    protected override void Initialize(IGpsView view)
    {
        view.Initialize(Label, Text(Held), Held, busy: false);
        // The task is discarded rather than awaited, so initialisation does not wait for it.
        if (Held.IsNone())
            _ = view.Started(_gpsService);
    }

    /// <summary>
    /// With accuracy 7.6 the `Accuracy` format gets 8; a held position without accuracy shows no
    /// text, and no position shows the `Locate` prompt.
    /// </summary>
    private string Text(IMaybe<GpsLocation> location) => location.Match(
        held => held.Accuracy is { } accuracy ? string.Format(_gpsStrings.Accuracy, Math.Round(accuracy)) : "",
        () => _gpsStrings.Locate);

    /// <summary>
    /// Mirrors `Held`: a missing altitude or accuracy is stored as the engine's null, which
    /// `Optional` reads back as null.
    /// </summary>
    private static Value Written(GpsLocation location) => ValueFactory.Instance.Record(new Dictionary<string, Value>
    {
        ["latitude"] = Number(location.Latitude),
        ["longitude"] = Number(location.Longitude),
        ["altitude"] = location.Altitude is { } altitude ? Number(altitude) : ValueFactory.Instance.Null(),
        ["accuracy"] = location.Accuracy is { } accuracy ? Number(accuracy) : ValueFactory.Instance.Null(),
    });

    private static Value Number(double number) => ValueFactory.Instance.Number((decimal)number);

    private static double? Optional(Value number) => number.IsNumber(out var held) ? (double)held : null;
}
