using Client.ViewModels.Controls.ListPresentation;
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

/// <summary>
/// One entry of a presentation list: a category title, or a row (its texts, an image from a URL,
/// and a link mark) that reports its position when clicked.
/// </summary>
public partial class ListPresentationRowItemControl
{
    [Parameter, EditorRequired] public ListPresentationListItemViewModel ViewModel { get; set; } = null!;
    [Parameter] public Action<ListPresentationPosition>? ClickRow { get; set; }

    /// <summary>
    /// Set when some row of the list has a colour: every row then keeps the space of the colour
    /// stripe, so their texts line up.
    /// </summary>
    [Parameter] public bool MakeItemStyleSpace { get; set; }

    private string RowStyle(ListPresentationListRowViewModel row)
    {
        if (!MakeItemStyleSpace)
        {
            return "cursor: pointer;";
        }

        var color = row.ItemColorStyle.TryGetValue(out var code) ? code.ToWebColor() : "transparent";
        return $"cursor: pointer; border-left: 4px solid {color}; padding-left: 8px;";
    }
}
