using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.ImageSelection;

/// <summary>
/// One selectable image; selecting it goes to the presenter through the given action.
/// </summary>
public class ImageItem(
    string title,
    IMaybe<string> iconSource,
    IMaybe<Func<Task<Stream>>> fileSource,
    bool isSelected,
    Action<bool> setSelected)
{
    public string Title() => title;
    public IMaybe<string> IconSource() => iconSource;
    public IMaybe<Func<Task<Stream>>> FileSource() => fileSource;
    public bool IsSelected() => isSelected;
    public void SetSelected(bool selected) => setSelected(selected);
}
