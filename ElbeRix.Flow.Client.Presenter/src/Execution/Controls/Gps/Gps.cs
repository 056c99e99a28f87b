/*
 * Presenter of a GPS control, which acts on initialization and on requests to update the location,
 * and its view.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Flow.Client.Presenter.Shared.Gps;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Gps;

public interface IGpsPresenter : IControlPresenter, IViewPresenter<IGpsView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnRequestGpsUpdate { get; }
}

public interface IGpsView
{
    /// <summary>
    /// The location is an IMaybe, so the view can start without any position; text and busy state
    /// come with it.
    /// </summary>
    void Initialize(string prompt, string text, IMaybe<GpsLocation> location, bool busy);
    Task Started(IGpsService service);
    /// <summary>
    /// Location and its text always change together, while busyness is updated separately.
    /// </summary>
    void UpdateLocation(IMaybe<GpsLocation> location, string text);
    void UpdateBusyness(bool busy);
}
