/*
 * A collapsible heading in the fullscreen selection list that exposes its creator's click action
 * and reads its collapsed state through a delegate.
 */
using System;

namespace Client.ViewModels.Controls.ListSelectionFullscreen;

public class ListSelectionFullscreenCategoryViewModel : ListSelectionFullscreenItemViewModel
{
    private readonly Func<bool> _isCollapsed;

    public ListSelectionFullscreenCategoryViewModel(
        string title,
        Action onClick,
        Func<bool> isCollapsed
    )
    {
        Title = title;
        OnClick = onClick;
        _isCollapsed = isCollapsed;
    }

    public string Title { get; }
    public Action OnClick { get; }
    /// <summary>
    /// Evaluated on every read, so a raised change shows the current state without replacing this
    /// object.
    /// </summary>
    public bool IsCollapsed => _isCollapsed();

    public override bool IsCategory => true;
}
