using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;

/// <summary>
/// Where a row stands in a list selection's full list.
/// </summary>
public readonly record struct ListSelectionPosition(int Index);

/// <summary>
/// Id of one list selection control, by which its fullscreen list is opened.
/// </summary>
public readonly record struct ListSelectionInstanceId(Guid Value);

/// <summary>
/// The part of a shown list to replace: OldCount items from Index on.
/// </summary>
public readonly record struct UpdateRange(int Index, int OldCount);

public record ListSelectionListCategory(string Title, int Category, bool IsCollapsed);

public record ListSelectionListRow(
    string LargeText,
    string SmallText,
    IMaybe<ColorCode> Color,
    bool IsSelected,
    bool IsFirstInCategory,
    IMaybe<string> IconSource,
    IMaybe<Func<Task<Stream>>> FileIconSource,
    bool ContainsImages,
    ListSelectionPosition Position);
