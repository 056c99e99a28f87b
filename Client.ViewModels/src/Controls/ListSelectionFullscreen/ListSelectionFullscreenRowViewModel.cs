/*
 * A selectable row in the fullscreen selection list, holding fixed display data plus two delegates
 * from its creator: one reads the current selection state and one acts on a selection change. The
 * selection state therefore lives outside the row, which only forwards reads and writes.
 */
using ElbeRix.Flow.Client.Presenter.Values;
using ElbeRix.Framework.Util;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Client.ViewModels.Controls.ListSelectionFullscreen;

public class ListSelectionFullscreenRowViewModel : ListSelectionFullscreenItemViewModel
{
    private readonly Action? _selectAction;
    private readonly Func<bool> _isSelected;

    public ListSelectionFullscreenRowViewModel(
        string largeText,
        string smallText,
        IMaybe<ColorCode> color,
        Func<bool> isSelected,
        bool isFirstInCategory,
        IMaybe<string> urlSource,
        IMaybe<Func<Task<Stream>>> fileSource,
        bool containsImages,
        Action? selectAction
    )
    {
        LargeText = largeText;
        SmallText = smallText;
        Color = color;
        IsFirstInCategory = isFirstInCategory;
        _isSelected = isSelected;
        _selectAction = selectAction;
        UrlSource = urlSource;
        ContainsImages = containsImages;
        FileSource = fileSource;
    }

    public string LargeText { get; }
    public string SmallText { get; }
    public IMaybe<ColorCode> Color { get; }
    public bool IsFirstInCategory { get; }
    public IMaybe<string> UrlSource { get; }
    public bool ContainsImages { get; }
    public IMaybe<Func<Task<Stream>>> FileSource { get; }

    /// <summary>
    /// The setter ignores the assigned value and only runs the action, so writing true or false
    /// runs the same action; the getter then reports whatever the delegate returns. With a null
    /// action a write does nothing.
    /// </summary>
    public bool IsSelected
    {
        get => _isSelected();
        set => _selectAction?.Invoke();
    }

    public override bool IsCategory => false;
}
