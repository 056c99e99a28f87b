/*
 * Lists applications with sync work as category rows and group rows, and keeps group rows current.
 * The constructor passes the base a callback that starts the presenter's OnInitialize. Initialize
 * runs OnStarted inside a load mask. Started turns the presenter's items into row view models that
 * share this class's date strings and time provider. A row click surfaces as
 * RaiseApplicationChanged with that row's ExecutionId.
 */
using ElbeRix.Framework.Util;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.Shared;
using System;
using System.Collections.Generic;
using Client.ViewModels;
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution;

namespace Client.ViewModels;

public class SyncWorkViewModel : ViewPresenterModel<ISyncWorkView, ISyncWorkViewPresenter>, ISyncWorkView
{
    private readonly SingleTranslationResolver<IDateTimeStrings> _dateTimeStrings;
    private readonly TimeProvider _timeProvider;
    /// <summary>
    /// Null until Started runs; UpdateSyncWorkGroupStatus checks for this before searching.
    /// </summary>
    private IReadOnlyList<SyncWorkApplicationItemViewModel> _applicationsWithSyncWork;

    public SyncWorkViewModel(ISyncWorkViewPresenter presenter, SingleTranslationResolver<IDateTimeStrings> dateTimeStrings, TimeProvider timeProvider)
        : base(presenter, () => presenter.OnInitialize.Start())
    {
        _dateTimeStrings = dateTimeStrings;
        _timeProvider = timeProvider;
    }

    public IReadOnlyList<SyncWorkApplicationItemViewModel> ApplicationsWithSyncWork
    {
        get => _applicationsWithSyncWork;
        set
        {
            _applicationsWithSyncWork = value;
            // Assigning null stores it but raises no change notification.
            if (value != null)
            {
                RaisePropertyChanged(nameof(ApplicationsWithSyncWork));
            }
        }
    }

    public event EventHandler<ExecutionId>? RaiseApplicationChanged;

    public void Initialize()
    {
        Presenter.OnStarted.InLoadMask(this).Run();
    }

    public void Started(
        List<IEither<SyncWorkCategory, SyncWorkGroupInfo>> items)
    {
        var models = new List<SyncWorkApplicationItemViewModel>();

        foreach (var item in items)
        {
            models.Add(new SyncWorkApplicationItemViewModel(_dateTimeStrings, item, RaiseUpdateChanged, _timeProvider));
        }

        ApplicationsWithSyncWork = models;
    }

    private void RaiseUpdateChanged(ExecutionId executionId)
    {
        RaiseApplicationChanged?.Invoke(this, executionId);
    }

    public void UpdateSyncWorkGroupStatus(SyncWorkGroupInfo groupInfo)
    {
        if(ApplicationsWithSyncWork == null) return;

        // Only the first row with a matching ExecutionId is updated; with no match the new status
        // is dropped.
        ApplicationsWithSyncWork.FirstOrNone(item => item.ExecutionId == groupInfo.ExecutionId).IfSome(model => { model.Update(groupInfo); });
    }

    public void TransitionToSyncWorkContentView(ExecutionId executionId)
    {
    }
}
