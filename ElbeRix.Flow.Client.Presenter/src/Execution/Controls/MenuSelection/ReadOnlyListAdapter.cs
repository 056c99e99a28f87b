/*
 * Exposes an IList as an IReadOnlyList by forwarding each member to it, so later changes to the
 * list show through.
 */
using System.Collections;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.MenuSelection;

/// <summary>
/// A read-only view of a list.
/// </summary>
public class ReadOnlyListAdapter<T>(IList<T> list) : IReadOnlyList<T>
{
    public T this[int index] => list[index];
    public int Count => list.Count;
    public IEnumerator<T> GetEnumerator() => list.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
