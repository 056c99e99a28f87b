/*
 * Runs the signature control inside a form. Open and Clear pass requests on to the presenter. The
 * stored signature arrives as an optional stream factory through Initialize or Update, and each of
 * them raises OnValueUpdated instead of a property change.
 */
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;
using ElbeRix.Framework.Util;
using System;
using System.IO;
using System.Threading.Tasks;


namespace Client.ViewModels.Controls
{
    public class SignatureViewModel : ControlViewModel, ISignatureView
    {
        readonly ISignaturePresenter _presenter;

        /// <summary>
        /// Holds a factory that yields the image stream when called, not the stream itself. It
        /// stays empty until Initialize or Update supplies one.
        /// </summary>
        public IMaybe<Func<Task<Stream>>> Value { get; private set; } = Actually.No<Func<Task<Stream>>>();

        public SignatureViewModel(ISignaturePresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
        {
            _presenter = presenter;
            presenter.Enrol(this);
            presenter.OnInitialize.Start();
        }

        public string? Prompt { get; private set; }

        public override T Accept<T>(IControlViewModelVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        public event EventHandler? OnValueUpdated;

        public void Open()
        {
            _presenter.OnOpen.Start();
        }

        public void Clear()
        {
            _presenter.OnClear.Start();
        }

        public void Initialize(string prompt, IMaybe<Func<Task<Stream>>> value)
        {
            Prompt = prompt;
            Value = value;
            OnValueUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Completes synchronously, and the Task only fits the signature. Value is set before the
        /// event, so handlers read the new one.
        /// </summary>
        public Task Update(IMaybe<Func<Task<Stream>>> value)
        {
            Value = value;
            OnValueUpdated?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }
    }
}
