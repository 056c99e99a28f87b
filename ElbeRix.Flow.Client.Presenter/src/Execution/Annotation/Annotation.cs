/*
 * Annotation view and presenter contract. The view is initialised and updated with a busy flag,
 * started with a function that opens a stream, and closed. Saving hands the presenter such an
 * opener.
 */
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;

namespace ElbeRix.Flow.Client.Presenter.Execution.Annotation;

public interface IAnnotationPresenter : IViewPresenter<IAnnotationView>
{
    PresenterAction OnInitialize { get; }
    PresenterAction OnStarted { get; }
    PresenterAction<Func<Task<Stream>>> OnSave { get; }
}

public interface IAnnotationView
{
    void Initialize(bool busy);
    Task Started(Func<Task<Stream>> value);
    void UpdateProcess(bool busy);
    void Close();
}

/// <summary>
/// Hears when an annotation is done.
/// </summary>
public interface IAnnotationCompleteListener
{
    Task OnAnnotationComplete();
}
