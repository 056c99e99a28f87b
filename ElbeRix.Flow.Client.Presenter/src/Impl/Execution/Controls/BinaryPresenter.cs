using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Binary;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// A choice between the first two options of the control: its variable is the option chosen, and
/// nothing is chosen while it holds neither.
/// </summary>
public sealed class BinaryPresenter : ControlPresenter<IBinaryView>, IBinaryPresenter
{
    public BinaryPresenter(ControlContext context) : base(context) =>
        OnChangeSelectedState = context.Actions.Create<bool>(optionOneSelected =>
        {
            Value = Option(optionOneSelected ? 0 : 1);
            return Task.CompletedTask;
        });

    public PresenterAction<bool> OnChangeSelectedState { get; }

    public override T Select<T>(IControlMapper<T> mapper) => mapper.Binary(this);

    protected override void Initialize(IBinaryView view)
    {
        var chosen = Value.IsNull() ? null : ValueTexts.Of(Value);
        var (optionOne, optionTwo) = (ValueTexts.Of(Option(0)), ValueTexts.Of(Option(1)));
        view.Initialize(optionOne, chosen == optionOne, optionTwo, chosen == optionTwo);
    }

    private Value Option(int index) => Context.Item.Options.Count > index ? Context.Item.Options[index] : ValueFactory.Instance.Null();
}
