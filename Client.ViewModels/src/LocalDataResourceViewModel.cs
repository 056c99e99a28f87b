/*
 * Holds the event arguments that carry a new contextual-menu view model, and a read-only row view
 * model for one local-data resource. The row exposes the resource's values and forwards its two
 * clicks to callbacks from its owner. It raises no property notifications, so a changed resource
 * appears only when the owning list swaps in a new instance.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.MyData.Contextual.LocalData;
using ElbeRix.Framework.Util;

namespace Client.ViewModels;

public class LocalDataContextualMenuOpenEventArgs(
    LocalDataResourceContextualMenuViewModel viewModel
) : EventArgs
{
    public LocalDataResourceContextualMenuViewModel ViewModel { get; } = viewModel;
}

public class LocalDataResourceViewModel
{
    private readonly LocalDataResource _localDataResource;
    private readonly Action _onClick;
    private readonly Action _onContextClick;

    public LocalDataResourceViewModel(LocalDataResource localDataResource, Action onClick, Action onContextClick)
    {
        _localDataResource = localDataResource;
        _onClick = onClick;
        _onContextClick = onContextClick;
    }

    public PreloadReference PreloadReference => _localDataResource.PreloadReference;
    public DownloadStatus Status => _localDataResource.Status;
    public string Title => _localDataResource.Title;
    public IMaybe<string> ErrorMessage => _localDataResource.ErrorMessage;

    /// <summary>
    /// When the data expires, as short date and time of the current culture; empty when it does not.
    /// </summary>
    public string GetFormattedExpirationTime() => _localDataResource.ExpiresAt?.ToShortDateAndTimeString() ?? string.Empty;

    public event EventHandler<LocalDataContextualMenuOpenEventArgs>? ContextualOpened;

    public void Click()
    {
        _onClick.Invoke();
    }

    public void ContextClick()
    {
        _onContextClick.Invoke();
    }

    /// <summary>
    /// Builds a fresh menu view model around the given presenter on every call and hands it to
    /// ContextualOpened subscribers; nothing happens if no one subscribed.
    /// </summary>
    public void OpenContextualMenu(ILocalDataResourceContextualMenuPresenter presenter)
    {
        ContextualOpened?.Invoke(this, new LocalDataContextualMenuOpenEventArgs(new LocalDataResourceContextualMenuViewModel(presenter)));
    }
}
