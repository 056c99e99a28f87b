/*
 * Presents a menu control whose variable holds the chosen option. The view reports a chosen index,
 * which becomes that option or null and is sent back to the view as the selected index. Completing
 * moves the step forward. The shown index is always worked out again from the value by matching
 * option texts, so nothing besides Value holds the choice.
 */
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.MenuSelection;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// A menu of the control's options: its variable is the option chosen (nothing chosen is null), and
/// completing the choice moves the step on.
/// </summary>
public sealed class MenuSelectionPresenter : ControlPresenter<IMenuSelectionView>, IMenuSelectionPresenter
{
    private readonly IMenuSelectionStrings _menuStrings;
    private readonly IUserStepStrings _strings;

    public MenuSelectionPresenter(ControlContext context, IMenuSelectionStrings menuStrings, IUserStepStrings strings) : base(context)
    {
        _menuStrings = menuStrings;
        _strings = strings;
        OnSelectedValue = context.Actions.Create<int>(index =>
        {
            // An index outside the options, such as -1 or Options.Count, clears the choice to null
            // instead of throwing. With three options, index 1 takes Options[1] and index 3 takes
            // null.
            Value = index >= 0 && index < Options.Count ? Options[index] : ValueFactory.Instance.Null();
            return View.Show(view => view.UpdateSelectedIndex(SelectedIndex));
        });
        OnCompleted = context.Actions.Create(() => context.Step.Forward());
    }

    public PresenterAction<int> OnSelectedValue { get; }

    public PresenterAction OnCompleted { get; }

    private IReadOnlyList<Value> Options => Context.Item.Options;

    /// <summary>
    /// Because the match is by text, two options with the same text both give the first one's
    /// index. A value that no option's text matches gives -1.
    /// </summary>
    private int SelectedIndex => Value.IsNull() ? -1 : Options.Select(ValueTexts.Of).ToList().IndexOf(ValueTexts.Of(Value));

    public override T Select<T>(IControlMapper<T> mapper) => mapper.MenuSelection(this);

    public override Task<bool> Validate() => Given(Value.IsNull(), _strings);

    protected override void Initialize(IMenuSelectionView view) =>
        view.Initialize(Label, [.. Options.Select(ValueTexts.Of)], SelectedIndex, _menuStrings, Context.TakesFocus);
}
