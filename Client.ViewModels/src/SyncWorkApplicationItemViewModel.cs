/*
 * Wraps one row of a sync-work list that holds either a category (a date heading) or a group's
 * info, and exposes display properties that each branch on which side it holds. Category rows give
 * fixed values: an empty time and counter, Uploading status, and a friendly month-and-date title.
 * Click passes the row's ExecutionId to the callback supplied at construction. Update replaces the
 * held item with group info.
 */
using ElbeRix.Framework.Util;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.Shared;
using System;
using System.ComponentModel;

namespace Client.ViewModels;

public class SyncWorkApplicationItemViewModel : INotifyPropertyChanged
{
    private readonly DateStringFormatter _dateFormatter;
    /// <summary>
    /// Not readonly because Update swaps it; after any Update it holds the group-info side.
    /// </summary>
    private IEither<SyncWorkCategory, SyncWorkGroupInfo> _listItem;
    private readonly Action<ExecutionId> _raiseEvent;

    public SyncWorkApplicationItemViewModel(SingleTranslationResolver<IDateTimeStrings> dateTimeStrings, IEither<SyncWorkCategory, SyncWorkGroupInfo> listItem, Action<ExecutionId> raiseEvent, TimeProvider timeProvider)
    {
        _dateFormatter = new DateStringFormatter(dateTimeStrings, timeProvider);
        _listItem = listItem;
        _raiseEvent = raiseEvent;
    }

    /// <summary>
    /// Category rows have no execution of their own, so they report an ExecutionId built from
    /// Guid.Empty, and clicking one passes that value to the callback.
    /// </summary>
    public ExecutionId ExecutionId => _listItem.Match(_ => new ExecutionId(Guid.Empty), info => info.ExecutionId);

    public string Title => _listItem.Match(category => _dateFormatter.ToFriendlyMonthAndDateString(category.Date), info => info.Title);

    public SyncStatus Status => _listItem.Match(_ => SyncStatus.Uploading, info => info.Status);

    public string FormattedHoursAndMinutes => _listItem.Match(_ => string.Empty, groupInfo => groupInfo.CreatedAt.ToHoursAndMinutesString());

    public bool IsCategory => _listItem.Match(_ => true, _ => false);

    public string UploadCounterStatusText =>
        _listItem.Match(_ => string.Empty, info => info.FormattedCompletionCounter);

    public void Click()
    {
        _raiseEvent(ExecutionId);
    }

    public void Update(SyncWorkGroupInfo groupInfo)
    {
        _listItem = new Either<SyncWorkCategory, SyncWorkGroupInfo>(groupInfo);
        // Raises change with an empty property name, so bindings refresh every property.
        RaisePropertyChanged(string.Empty);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void RaisePropertyChanged(string property)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
    }
}
