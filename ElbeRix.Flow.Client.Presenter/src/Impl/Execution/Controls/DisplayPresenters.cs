using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Header;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.RecordField;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.StaticText;
using ElbeRix.Flow.Client.Presenter.Shared.Typography;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// A header: the control's label as a bold heading.
/// </summary>
public sealed class HeaderPresenter(ControlContext context) : ControlPresenter<IHeaderView>(context), IHeaderPresenter
{
    public override T Select<T>(IControlMapper<T> mapper) => mapper.Header(this);

    protected override void Initialize(IHeaderView view) =>
        view.Initialize(new StyledText(Label, [new StyleSpan(0, Label.Length, FontStyling.Bold, FontSizing.Heading2)], TextAlignment.Left));
}

/// <summary>
/// A static text: the control's label as plain text, focusable as the settings say.
/// </summary>
public sealed class StaticTextPresenter(ControlContext context, bool focusable) : ControlPresenter<IStaticTextView>(context), IStaticTextPresenter
{
    public override T Select<T>(IControlMapper<T> mapper) => mapper.StaticText(this);

    protected override void Initialize(IStaticTextView view) => view.Initialize(new StyledText(Label, [], TextAlignment.Left), focusable);
}

/// <summary>
/// A record field: the control's label and its value, read only.
/// </summary>
public sealed class RecordFieldPresenter(ControlContext context, bool focusable) : ControlPresenter<IRecordFieldView>(context), IRecordFieldPresenter
{
    public override T Select<T>(IControlMapper<T> mapper) => mapper.RecordField(this);

    protected override void Initialize(IRecordFieldView view) => view.Initialize(Label, ValueTexts.Of(Value), bigText: false, focusable);
}

/// <summary>
/// A control of a kind that has no presenter yet: a static text naming the kind after the
/// unsupported-control text. An input of that kind moves on with the value it was shown with.
/// </summary>
public sealed class UnsupportedControlPresenter(ControlContext context, IUnsupportedControlStrings strings) : ControlPresenter<IStaticTextView>(context), IStaticTextPresenter
{
    public override T Select<T>(IControlMapper<T> mapper) => mapper.StaticText(this);

    protected override void Initialize(IStaticTextView view)
    {
        var text = $"{strings.UnsupportedControl}: {Context.Item.Control.Kind}";
        view.Initialize(new StyledText(text, [], TextAlignment.Left), focusable: false);
    }
}
