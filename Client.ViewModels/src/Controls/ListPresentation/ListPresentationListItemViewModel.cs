/*
 * Common base for list-presentation entries; IsCategory tells heading entries from row entries
 * without a type test.
 */
namespace Client.ViewModels.Controls.ListPresentation;
public abstract class ListPresentationListItemViewModel
{
    public abstract bool IsCategory { get; }
}
