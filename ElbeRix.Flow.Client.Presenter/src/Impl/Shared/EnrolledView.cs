using ElbeRix.Flow.Client.Presenter.Shared;

namespace ElbeRix.Flow.Client.Presenter.Impl.Shared;

/// <summary>
/// The view a presenter talks to: the one enrolled last, until it unenrols. Every call to it runs on
/// the UI thread, and a call while no view is enrolled is dropped.
/// </summary>
public sealed class EnrolledView<TView>(IUIThreadRunner uiThreadRunner) where TView : class
{
    private TView? _view;

    public Unenroller Enrol(TView view, Action<TView> initialize)
    {
        _view = view;
        Show(initialize);
        return new Unenroller(() => Interlocked.CompareExchange(ref _view, null, view));
    }

    public Task Show(Action<TView> call) => uiThreadRunner.InvokeAsync(() =>
    {
        if (_view is { } view)
            call(view);
    });

    /// <summary>
    /// A load mask that tells the view its busyness through setBusyness.
    /// </summary>
    public ILoadMask LoadMask(Action<TView, bool> setBusyness) => new ViewLoadMask(this, setBusyness);

    private sealed class ViewLoadMask(EnrolledView<TView> view, Action<TView, bool> setBusyness) : ILoadMask
    {
        public void Show() => view.Show(v => setBusyness(v, true));

        public void Hide() => view.Show(v => setBusyness(v, false));
    }
}
