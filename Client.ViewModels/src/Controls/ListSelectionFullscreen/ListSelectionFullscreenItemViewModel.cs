/*
 * Base for fullscreen selection entries; IsCategory separates headings from selectable rows.
 */
namespace Client.ViewModels.Controls.ListSelectionFullscreen;

public abstract class ListSelectionFullscreenItemViewModel
{
    public abstract bool IsCategory { get; }
}
