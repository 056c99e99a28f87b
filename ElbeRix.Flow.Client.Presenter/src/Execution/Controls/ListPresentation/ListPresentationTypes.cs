/*
 * Records that fill a list presentation's view: category headings, and rows carrying their texts,
 * optional colour, link and icons, and their position.
 */
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation;

/// <summary>
/// Where a row stands in a list presentation.
/// </summary>
public readonly record struct ListPresentationPosition(int Index);

public record ListPresentationListCategory(string Text);

/// <summary>
/// Position has the type that OnRowClick reports, so a click can name this row.
/// </summary>
public record ListPresentationListRow(
    string LargeText,
    string SmallText,
    IMaybe<ColorCode> Color,
    bool IsFirstItem,
    ListPresentationPosition Position,
    IMaybe<string> Hyperlink,
    IMaybe<string> IconSource,
    IMaybe<Func<Task<Stream>>> FileIconSource,
    bool ContainsImages);
