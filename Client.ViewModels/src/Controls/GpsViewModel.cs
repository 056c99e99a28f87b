/*
 * Connects a GPS control to its presenter. The UI, or a GPS service that has started, triggers a
 * location request, and the presenter answers through UpdateLocation and UpdateBusyness. Location
 * starts as an empty maybe, so the UI has a defined no-position value before any fix arrives.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Gps;
using ElbeRix.Flow.Client.Presenter.Shared.Gps;
using ElbeRix.Framework.Util;

namespace Client.ViewModels.Controls;

public class GpsViewModel : ControlViewModel, IGpsView
{
	private readonly IGpsPresenter _presenter;

	public string Prompt { get; private set; }
	public IMaybe<GpsLocation> Location { get; private set; } = Actually.No<GpsLocation>();
	public string Text { get; private set; }
	public bool Busy { get; private set; }

	public void RequestGpsUpdate()
	{
		_presenter.OnRequestGpsUpdate.Start();
	}

	public override T Accept<T>(IControlViewModelVisitor<T> visitor)
	{
		return visitor.Visit(this);
	}

	public GpsViewModel(IGpsPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
	{
		_presenter = presenter;
		_presenter.Enrol(this);
		_presenter.OnInitialize.Start();
	}

	public void Initialize(string prompt, string text, IMaybe<GpsLocation> location, bool busy)
	{
		Prompt = prompt;
		Text = text;
		Location = location;
		Busy = busy;
	}

	/// <summary>
	/// Asks the presenter for a fresh location once the service has started. It completes at once
	/// because the request is only started here, not awaited.
	/// </summary>
	public Task Started(IGpsService service)
	{
		_presenter.OnRequestGpsUpdate.Start();
		return Task.CompletedTask;
	}

	public void UpdateLocation(IMaybe<GpsLocation> location, string text)
	{
		Location = location;
		Text = text;
		RaisePropertyChanged(nameof(Location));
		RaisePropertyChanged(nameof(Text));
	}

	public void UpdateBusyness(bool busy)
	{
		Busy = busy;
		RaisePropertyChanged(nameof(Busy));
	}
}
