using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ImageSelection;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ImageSelection.Header;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ImageSelection.Row;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// An image selection: its options are the images (records <c>{title, image}</c> with the image's
/// address, or plain titles), shown two to a row under the label; its variable is the title of the
/// one chosen. Choosing another image lets go of the one before; choosing the chosen one again
/// lets go of it.
/// </summary>
public static class ImageSelectionPresenters
{
    public static IEnumerable<IStepControl> Create(ControlContext context, IUserStepStrings strings)
    {
        var choice = new Receiver();
        yield return new ImageSelectionHeaderPresenter(context, strings);
        for (var left = 0; left < context.Item.Options.Count; left += 2)
            yield return new ImageSelectionRowPresenter(context, choice, left);
    }
}

/// <summary>
/// The label over the images; it refuses to move on without a choice when the control is required.
/// </summary>
public sealed class ImageSelectionHeaderPresenter(ControlContext context, IUserStepStrings strings)
    : ControlPresenter<IImageSelectionHeaderView>(context), IImageSelectionHeaderPresenter
{
    public override T Select<T>(IControlMapper<T> mapper) => mapper.ImageSelectionHeader(this);

    public override Task<bool> Validate() => Given(Value.IsNull(), strings);

    protected override void Initialize(IImageSelectionHeaderView view) => view.Initialize(Label);
}

/// <summary>
/// A row of one or two images; every row shows again which one is chosen when the choice changes.
/// </summary>
public sealed class ImageSelectionRowPresenter : ControlPresenter<IImageSelectionRowView>, IImageSelectionRowPresenter
{
    private readonly Receiver _choice;
    private readonly int _left;

    public ImageSelectionRowPresenter(ControlContext context, Receiver choice, int left) : base(context)
    {
        _choice = choice;
        _left = left;
        choice.Subscribe(() => View.Show(view =>
        {
            view.UpdateLeftItemSelectness(Item(_left));
            if (HasRight)
                view.UpdateRightItemSelectness(Item(_left + 1));
        }));
    }

    private bool HasRight => _left + 1 < Context.Item.Options.Count;

    public override T Select<T>(IControlMapper<T> mapper) => mapper.ImageSelectionRow(this);

    protected override void Initialize(IImageSelectionRowView view) =>
        view.Initialize(Item(_left), HasRight ? Item(_left + 1).ToSome() : Actually.No<ImageItem>());

    private ImageItem Item(int index)
    {
        var option = Context.Item.Options[index];
        var title = option.IsRecord(out _) ? ValueTexts.Of(option.Field("title")) : ValueTexts.Of(option);
        return new ImageItem(title, option.Field("image").Text(), Actually.No<Func<Task<Stream>>>(), !Value.IsNull() && ValueTexts.Of(Value) == title,
            selected => Choose(title, selected));
    }

    private void Choose(string title, bool selected)
    {
        Value = selected ? ValueFactory.Instance.Text(title) : ValueFactory.Instance.Null();
        _choice.Publish();
    }
}
