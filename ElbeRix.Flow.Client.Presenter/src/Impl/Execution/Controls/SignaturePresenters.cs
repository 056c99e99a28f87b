using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature.Fullscreen;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;

/// <summary>
/// A signature: the variable is the signed picture (a binary kept by the execution's treasurer).
/// Opening shows the full-screen signing view, whose save signs; clearing empties it; a required
/// one refuses to move on unsigned.
/// </summary>
public sealed class SignaturePresenter : ControlPresenter<ISignatureView>, ISignaturePresenter
{
    private readonly IUserStepStrings _strings;

    public SignaturePresenter(ControlContext context, Action<SignatureInstanceId, ISignatureFullscreenPresenter> signatureShowAction, IErrorDispatcher errorDispatcher,
        IUserStepStrings strings) : base(context)
    {
        _strings = strings;
        var instanceId = new SignatureInstanceId(Guid.NewGuid());
        OnOpen = context.Actions.Create(() =>
        {
            signatureShowAction(instanceId, new SignatureFullscreenPresenter(this, errorDispatcher));
            return Task.CompletedTask;
        });
        OnClear = context.Actions.Create(() => Sign(ValueFactory.Instance.Null()));
    }

    public PresenterAction OnOpen { get; }

    public PresenterAction OnClear { get; }

    public override T Select<T>(IControlMapper<T> mapper) => mapper.Signature(this);

    public override Task<bool> Validate() => Given(!Value.IsBinary(out _), _strings);

    protected override void Initialize(ISignatureView view) => view.Initialize(Label, BinaryValues.Content(Value));

    private async Task Sign(Value value)
    {
        Value = value;
        await View.Show(view => view.Update(BinaryValues.Content(value)));
        await ShowInputState(false, "");
    }

    /// <summary>
    /// The full-screen signing view of a signature: it starts with the signature given so far; a
    /// save keeps the drawing as the signature's picture and closes the view.
    /// </summary>
    private sealed class SignatureFullscreenPresenter : ISignatureFullscreenPresenter
    {
        private readonly EnrolledView<ISignatureFullscreenView> _view;

        public SignatureFullscreenPresenter(SignaturePresenter signature, IErrorDispatcher errorDispatcher)
        {
            var actions = signature.Context.Actions;
            _view = new EnrolledView<ISignatureFullscreenView>(signature.Context.UiThreadRunner);
            OnInitialize = actions.Create(() => _view.Show(view => view.Initialize(signature.Label, BinaryValues.Content(signature.Value))));
            OnSave = actions.Create<Func<Stream>>(_view.LoadMask((_, _) => { }), errorDispatcher, async drawing =>
            {
                await signature.Sign(await signature.Context.Execution.SaveBinary(() => Task.FromResult(drawing())));
                await _view.Show(view => view.OnSaveComplete());
            });
            OnClear = actions.Create(() => _view.Show(view => view.Clear()));
        }

        public PresenterAction OnInitialize { get; }

        public PresenterAction<Func<Stream>> OnSave { get; }

        public PresenterAction OnClear { get; }

        public Unenroller Enrol(ISignatureFullscreenView view) => _view.Enrol(view, _ => { });
    }
}
