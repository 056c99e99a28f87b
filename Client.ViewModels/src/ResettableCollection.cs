/*
 * An ObservableCollection that adds, inserts or removes many items with one batch of notifications
 * instead of one per item. It can also replace its whole contents with a single Reset. Batch
 * methods change the protected Items list directly, which raises nothing. They then raise Count
 * and Item[] property changes, followed by one CollectionChanged. ReplaceRange is the exception:
 * it uses the per-item RemoveAt and Insert, so each step is announced separately.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;


namespace Client.ViewModels;

public class ResettableCollection<T> : ObservableCollection<T>
{
    public ResettableCollection()
    {
    }

    public ResettableCollection(IEnumerable<T> collection) : base(collection)
    {
    }

    public ResettableCollection(List<T> list) : base(list)
    {
    }

    public void AddRange(IEnumerable<T> range)
    {
        AddRange(range, false);
    }

    /// <summary>
    /// With doReset the Add notification becomes a Reset. With no items and no reset, nothing at
    /// all is raised. Example: Count 3 plus two items gives one Add carrying both items at index 3.
    /// </summary>
    private void AddRange(IEnumerable<T> range, bool doReset)
    {
        var startIndex = Count;
        var newItemCount = 0;
        // Enumerated once, so the count and the list sent in the event match the items added.
        var rangeList = range.ToList();

        foreach (var item in rangeList)
        {
            Items.Add(item);
            newItemCount++;
        }

        if (newItemCount > 0)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));

            if (newItemCount == 1)
            {
                // For one item, the single-item Add form is used with this[Count - 1], which is
                // the item just appended.
                OnCollectionChanged(doReset
                                        ? new NotifyCollectionChangedEventArgs(
                                            NotifyCollectionChangedAction.Reset)
                                        : new NotifyCollectionChangedEventArgs(
                                            NotifyCollectionChangedAction.Add, this[Count - 1],
                                            startIndex));
            }
            else
            {
                OnCollectionChanged(doReset
                                        ? new NotifyCollectionChangedEventArgs(
                                            NotifyCollectionChangedAction.Reset)
                                        : new NotifyCollectionChangedEventArgs(
                                            NotifyCollectionChangedAction.Add, rangeList, startIndex));
            }
        }
        else if (doReset)
        {
            // Reached from Reset with an empty range. The list was already cleared, so the view
            // still needs a Reset.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    /// <summary>
    /// Example: inserting [x, y] at 1 into [a, b] gives [a, x, y, b], because position advances
    /// after each insert. The notifications are raised even when the range is empty.
    /// </summary>
    public void InsertRange(IEnumerable<T> range, int startPosition)
    {
        var position = startPosition;
        var rangeList = range.ToList();

        foreach (var element in rangeList)
        {
            Items.Insert(position, element);
            position++;
        }

        // The range is enumerated once, and the event holds the same items that were inserted.
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
        OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, rangeList,
            startPosition));
    }

    /// <summary>
    /// Each RemoveAt(start) shifts the next item into start. Example: start 1, count 2 on [a, b, c,
    /// d] with [x] gives [a, x, d]. An index outside the list throws ArgumentOutOfRangeException.
    /// </summary>
    public void ReplaceRange(int start, int count, IEnumerable<T> newItems)
    {
        for (var i = 0; i < count; i++)
        {
            RemoveAt(start);
        }

        var pos = start;
        foreach (var item in newItems)
        {
            Insert(pos++, item);
        }
    }

    /// <summary>
    /// Clearing Items raises nothing, so the whole swap is announced by the single Reset from
    /// AddRange.
    /// </summary>
    public void Reset(IEnumerable<T> range)
    {
        Items.Clear();
        AddRange(range, doReset: true);
    }

    /// <summary>
    /// Items.Remove removes the first equal occurrence. A duplicate in the range maps to the same
    /// index, which fails the contiguity test and produces a Reset.
    /// </summary>
    public void RemoveRange(IEnumerable<T> range, bool doReset)
    {
        var rangeList = range.ToList();

        var firstItem = rangeList.FirstOrDefault();
        // The index is that of the first item only, so a single Remove is reported only when the
        // items are contiguous and present; otherwise a Reset is raised.
        var index = firstItem == null ? 0 : Items.IndexOf(firstItem);
        // Example: on [a, b, c, d], removing [b, c] gives indices [1, 2], which equals Range(1,
        // 2), so Remove is raised at 1. Removing [c, b] gives [2, 1], so Reset is raised.
        var isContiguous = rangeList.Count > 0 && index >= 0 &&
                           rangeList.Select(item => Items.IndexOf(item))
                                    .SequenceEqual(Enumerable.Range(index, rangeList.Count));

        foreach (var item in rangeList)
        {
            Items.Remove(item);
        }

        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
        OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));

        var action = doReset || !isContiguous
                         ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)
                         : new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, rangeList,
                             index);

        OnCollectionChanged(action);
    }

    /// <summary>
    /// Raises only CollectionChanged, without the Count or Item[] notifications the batch methods
    /// send.
    /// </summary>
    public void NotifyReset() => OnCollectionChanged(new NotifyCollectionChangedEventArgs(
        NotifyCollectionChangedAction.Reset));
}
