namespace ElbeRix.Flow.Client.Presenter;

/// <summary>
/// A presenter that a view enrols with; the view hears from it until the returned unenroller runs.
/// </summary>
public interface IViewPresenter<in TView>
{
    Unenroller Enrol(TView view);
}
