/*
 * Runs a full-screen signature capture. Save and ClearRequest pass the UI's requests on to the
 * presenter. Clear, OnSaveComplete and Initialize do not reach the presenter; they raise OnClear,
 * OnClose and OnStarted for subscribers.
 */
using ElbeRix.Flow.Client.Presenter;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature.Fullscreen;
using ElbeRix.Framework.Util;
using System;
using System.IO;
using System.Threading.Tasks;


namespace Client.ViewModels.Controls
{
    public class SignatureFullscreenViewModel : ViewModel, ISignatureFullscreenView
    {
        readonly ISignatureFullscreenPresenter _presenter;

        public IMaybe<Func<Task<Stream>>> Value { get; private set; } = Actually.No<Func<Task<Stream>>>();

        public SignatureFullscreenViewModel(ISignatureFullscreenPresenter presenter)
        {
            _presenter = presenter;
            _presenter.Enrol(this);
            _presenter.OnInitialize.Start();
        }

        public string? Prompt { get; private set; }

        public event EventHandler? OnClear;
        public event EventHandler? OnStarted;
        public event EventHandler? OnClose;

        /// <summary>
        /// Hands the presenter a factory rather than a stream, so the stream is opened only when
        /// the presenter invokes it.
        /// </summary>
        public void Save(Func<Stream> func)
        {
            _presenter.OnSave.Start(func);
        }

        public void ClearRequest()
        {
            _presenter.OnClear.Start();
        }

        public void Clear()
        {
            OnClear?.Invoke(this, EventArgs.Empty);
        }

        public void OnSaveComplete()
        {
            OnClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Completes synchronously, and the Task only fits the signature. OnStarted fires after
        /// Prompt and Value are set, so handlers can read both.
        /// </summary>
        public Task Initialize(string prompt, IMaybe<Func<Task<Stream>>> value)
        {
            Prompt = prompt;
            Value = value;
            OnStarted?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }
    }
}
