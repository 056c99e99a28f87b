namespace Client.ViewModels;

/// <summary>
/// Lets a selectable item report its position; ListItem returns its list index.
/// </summary>
public interface IMenuSelectionItemIndex
{
    int GetIndex();
}
