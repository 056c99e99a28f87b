/*
 * Turns a list presentation control's options into step controls, each option read once as a
 * ListOption. Create picks the layout from the option count: a longer list becomes one list
 * presenter, a shorter one becomes a prompt followed by category headings and item presenters.
 * Every row keeps its index in the full option list, and each click goes back to one shared open
 * delegate. That delegate looks the row up by that index and hands any link it has to the link
 * handling service.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation.Category;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation.Item;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation.List;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListPresentation.Prompt;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// The presenters of a list presentation, its rows being the control's options: up to
/// <see cref="ListOption.InlineLimit"/> rows are its prompt, then each category's heading and rows on
/// the step; more are one scrolling list. Clicking a row that has a link opens it.
/// </summary>
public static class ListPresentationPresenters
{
    public static IReadOnlyList<IStepControl> Create(ControlContext context, IListSelectionStrings strings, ILinkHandlingService linkHandlingService)
    {
        // Built once so open can index it; both layouts share this list and its indices.
        var rows = context.Item.Options.Select(ListOption.Of).ToList();
        // The index points into rows, not into a category. A row without a link does nothing.
        // ListOption.LinkTypeOf takes the kind from prefixes such as mailto: or tel:, and any
        // other link counts as an address.
        var open = (int index) =>
        {
            rows[index].Link.IfSome(link => linkHandlingService.HandleLink(link, ListOption.LinkTypeOf(link)));
            return Task.CompletedTask;
        };
        // With InlineLimit 5, six options give the single scrolling list and five give separate
        // controls.
        if (rows.Count > ListOption.InlineLimit)
            return [new ListPresentationListPresenter(context, rows, strings, open)];
        // The inline controls don't take focus; the long list keeps the context as it was given.
        var inline = context with { TakesFocus = false };
        var controls = new List<IStepControl> { new ListPresentationPromptPresenter(inline) };
        // Categories come in order of first appearance, so categories A, B, A give A's rows 0 and
        // 2, then B's row 1. entry.Index still holds 0, 2 and 1 for the click.
        foreach (var category in ListOption.Categories(rows))
        {
            // Options with no category share the empty key; they get rows but no heading.
            if (category.Key.Length > 0)
                controls.Add(new ListPresentationCategoryPresenter(inline, category.Key));
            // place counts within the category, so each category's first row has no spacer. The
            // colour flag is the same for every row: true when any row in the whole list has a
            // colour.
            controls.AddRange(category.Select((entry, place) => new ListPresentationItemPresenter(inline, entry.Option, place > 0, rows.Any(row => row.Color.IsSome()),
                () => open(entry.Index))));
        }
        return controls;
    }
}

public sealed class ListPresentationPromptPresenter(ControlContext context) : ControlPresenter<IListPresentationPromptView>(context), IListPresentationPromptPresenter
{
    public override T Select<T>(IControlMapper<T> mapper) => mapper.ListPresentationPrompt(this);

    protected override void Initialize(IListPresentationPromptView view) => view.Initialize(Label);
}

public sealed class ListPresentationCategoryPresenter(ControlContext context, string text) : ControlPresenter<IListPresentationCategoryView>(context), IListPresentationCategoryPresenter
{
    public override T Select<T>(IControlMapper<T> mapper) => mapper.ListPresentationCategory(this);

    protected override void Initialize(IListPresentationCategoryView view) => view.Initialize(text);
}

/// <summary>
/// One row of a short list presentation; a spacer parts it from the row above in its category.
/// </summary>
public sealed class ListPresentationItemPresenter : ControlPresenter<IListPresentationItemView>, IListPresentationItemPresenter
{
    private readonly ListOption _row;
    private readonly bool _showSpacer;
    private readonly bool _makeItemStyleSpace;

    public ListPresentationItemPresenter(ControlContext context, ListOption row, bool showSpacer, bool makeItemStyleSpace, Func<Task> open) : base(context)
    {
        (_row, _showSpacer, _makeItemStyleSpace) = (row, showSpacer, makeItemStyleSpace);
        // The click runs the open delegate that Create bound to this row's index in the full list.
        OnRowClick = context.Actions.Create(open);
    }

    public PresenterAction OnRowClick { get; }

    public override T Select<T>(IControlMapper<T> mapper) => mapper.ListPresentationItem(this);

    protected override void Initialize(IListPresentationItemView view) => view.Initialize(_row.Text, _row.Detail, _row.Color, _showSpacer, _row.Link.IsSome(),
        _makeItemStyleSpace, Actually.No<string>(), Actually.No<Func<Task<Stream>>>(), containsImages: false);
}

/// <summary>
/// A long list presentation as one list, each category's heading above its rows.
/// </summary>
public sealed class ListPresentationListPresenter : ControlPresenter<IListPresentationListView>, IListPresentationListPresenter
{
    private readonly IReadOnlyList<ListOption> _rows;
    private readonly IListSelectionStrings _strings;

    public ListPresentationListPresenter(ControlContext context, IReadOnlyList<ListOption> rows, IListSelectionStrings strings, Func<int, Task> open) : base(context)
    {
        (_rows, _strings) = (rows, strings);
        // The view reports the clicked row's position; its Index is the row's place in the full
        // list, as set in Initialize.
        OnRowClick = context.Actions.Create<ListPresentationPosition>(position => open(position.Index));
    }

    public PresenterAction<ListPresentationPosition> OnRowClick { get; }

    public override T Select<T>(IControlMapper<T> mapper) => mapper.ListPresentationGroupedList(this);

    protected override void Initialize(IListPresentationListView view)
    {
        // Headings and rows go into one flat sequence, in the same category order as the inline
        // layout.
        var list = new List<Either<ListPresentationListCategory, ListPresentationListRow>>();
        foreach (var category in ListOption.Categories(_rows))
        {
            if (category.Key.Length > 0)
                list.Add(new(new ListPresentationListCategory(category.Key)));
            // place == 0 marks the first row of each category, where the inline layout's spacer
            // flag is false.
            list.AddRange(category.Select((entry, place) => new Either<ListPresentationListCategory, ListPresentationListRow>(new ListPresentationListRow(
                entry.Option.Text, entry.Option.Detail, entry.Option.Color, place == 0, new ListPresentationPosition(entry.Index), entry.Option.Link,
                Actually.No<string>(), Actually.No<Func<Task<Stream>>>(), ContainsImages: false))));
        }
        // The count passed is the number of options, not the number of entries in list; the colour
        // flag is true when any option has a colour.
        view.Initialize(Label, list, _rows.Any(row => row.Color.IsSome()), _rows.Count, _strings, containsImages: false);
    }
}
