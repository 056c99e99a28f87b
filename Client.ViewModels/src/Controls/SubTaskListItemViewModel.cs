/*
 * View model for one sub-task list entry. After enrolment and the initialize command, the
 * presenter sets title, icon, enabled flag, pills, theme colour and identity in Initialize, and
 * can later replace the pills through UpdateErrandCount. OnOpen and Refresh start the presenter's
 * open and refresh-subtasks commands and change no local state.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.SubTask.Item;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Values;
using System.Collections.Generic;

namespace Client.ViewModels.Controls;

public class SubTaskListItemViewModel
    : ControlViewModel,
        ISubTaskListItemView
{
    private readonly ISubTaskListItemPresenter _presenter;

    public SubTaskListItemViewModel(
        ISubTaskListItemPresenter presenter,
        Action<IControlPresenter>? presenterGotFocus
    )
        : base(presenter, presenterGotFocus)
    {
        _presenter = presenter;
        _presenter.Enrol(this);
        _presenter.OnInitialize.Start();
    }

    public ColorCode ThemeColorCode { get; private set; }
    public IReadOnlyCollection<string> Pills { get; private set; }
    public bool IsEnabled { get; private set; }
    public string Icon { get; private set; }
    public string Title { get; private set; }
    public Guid Identity { get; private set; }

    public override T Accept<T>(IControlViewModelVisitor<T> visitor)
    {
        return visitor.Visit(this);
    }

    public void Initialize(
        string title,
        string icon,
        bool isEnabled,
        IReadOnlyCollection<string> pills,
        ColorCode themeColorCode,
        Guid identity
    )
    {
        Title = title;
        Icon = icon;
        IsEnabled = isEnabled;
        Pills = pills;
        ThemeColorCode = themeColorCode;
        Identity = identity;
        // Only Title is raised even though six properties change.
        RaisePropertyChanged(nameof(Title));
    }

    /// <summary>
    /// Replaces the whole pill collection rather than taking a count, and raises a change for Pills
    /// only.
    /// </summary>
    public void UpdateErrandCount(IReadOnlyCollection<string> pills)
    {
        Pills = pills;
        RaisePropertyChanged(nameof(Pills));
    }

    public void OnOpen()
    {
        _presenter.OnOpen.Start();
    }

    public void Refresh()
    {
        _presenter.OnRefreshSubtasks.Start();
    }
}
