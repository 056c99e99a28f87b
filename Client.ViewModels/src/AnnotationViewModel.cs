/*
 * Connects an annotation view to its presenter: Start and Save forward to presenter actions, while
 * Started, Initialize, UpdateProcess and Close take incoming state and raise events or set the
 * busy mask. The stream factory passed to Started is kept in Value for listeners of OnStarted.
 */
using Client.ViewModels;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.Annotation;

namespace Client.ViewModels;

public class AnnotationViewModel : ViewPresenterModel<IAnnotationView, IAnnotationPresenter>,
    IAnnotationView
{
    public AnnotationViewModel(IAnnotationPresenter presenter) : base(presenter,
        () => presenter.OnInitialize.Start())
    {
    }

    public event EventHandler? OnStarted;
    public event EventHandler? OnClosed;

    public Func<Task<Stream>>? Value { get; private set; }

    public void Initialize(bool busy)
    {
        UpdateProcess(busy);
    }

    public Task Started(Func<Task<Stream>> value)
    {
        // Value is assigned before OnStarted fires, so handlers can already read it.
        Value = value;
        OnStarted?.Invoke(this, EventArgs.Empty);
        return Task.CompletedTask;
    }

    public void Save(Func<Task<Stream>> func)
    {
        Presenter.OnSave.Start(func);
    }

    public void UpdateProcess(bool busy)
    {
        SetLoadMaskBusyness(busy);
    }

    public void Close()
    {
        OnClosed?.Invoke(this, EventArgs.Empty);
    }

    public void Start()
    {
        Presenter.OnStarted.Start();
    }
}
