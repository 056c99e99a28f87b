/*
 * A list-presentation entry that only carries a heading title and marks itself as a category.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation;

namespace Client.ViewModels.Controls.ListPresentation;

public class ListPresentationListCategoryViewModel : ListPresentationListItemViewModel
{
    public ListPresentationListCategoryViewModel(string title)
    {
        Title = title;
    }

    public string Title { get; }

    /// <summary>
    /// Fixed to true, so this class is the heading branch of the item hierarchy.
    /// </summary>
    public override bool IsCategory => true;
}
