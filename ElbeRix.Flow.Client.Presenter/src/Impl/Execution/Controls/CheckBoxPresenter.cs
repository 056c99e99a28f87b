/*
 * Writes a boolean into the step variable each time the view reports a new checked state, passing
 * through the base Value setter so that the step is told of the change.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.CheckBox;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// A check box: its variable is true when checked, false otherwise.
/// </summary>
public sealed class CheckBoxPresenter : ControlPresenter<ICheckBoxView>, ICheckBoxPresenter
{
    public CheckBoxPresenter(ControlContext context) : base(context) =>
        OnChangeCheckedState = context.Actions.Create<bool>(isChecked =>
        {
            Value = ValueFactory.Instance.Boolean(isChecked);
            return Task.CompletedTask;
        });

    public PresenterAction<bool> OnChangeCheckedState { get; }

    public override T Select<T>(IControlMapper<T> mapper) => mapper.CheckBox(this);

    /// <summary>
    /// A value that is not a boolean, such as null before the first change, is shown unchecked.
    /// </summary>
    protected override void Initialize(ICheckBoxView view) => view.Initialize(Label, Value.IsBoolean(out var isChecked) && isChecked);
}
