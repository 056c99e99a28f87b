/*
 * Wraps a camera presenter as a bindable view model. Save, Edit and Clear pass user actions to the
 * presenter's OnSave, OnEdit and OnClear, and the presenter pushes state back through the
 * ICameraView methods. The constructor enrols the view before it starts OnInitialize. Value and
 * File changes are reported through the OnValueUpdated event, and Strings and Processing through
 * property-change notifications.
 */
using System.IO;
using Client.ViewModels.Misc;
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;
using ElbeRix.Flow.Client.Presenter.Shared.FileProvider;

namespace Client.ViewModels.Controls
{
    public class CameraViewModel : ControlViewModel, ICameraView
    {
        public event EventHandler OnClose;
        public event EventHandler OnValueUpdated;

        private readonly ICameraPresenter _presenter;

        public string Prompt { get; private set; }

        public bool CanUseCamera { get; private set; }

        public ICameraStrings Strings { get; private set; }

        public bool Processing { get; private set; }

        public FileInputData File { get; private set; }

        public IMaybe<Func<Task<Stream>>> Value { get; private set; } = Actually.No<Func<Task<Stream>>>();

        public CameraViewModel(ICameraPresenter presenter, Action<IControlPresenter> presenterGotFocus)
            : base(presenter, presenterGotFocus)
        {
            _presenter = presenter;

            // Enrol comes before OnInitialize.Start, so the view is already registered with the
            // presenter when initialization starts.
            presenter.Enrol(this);
            presenter.OnInitialize.Start();
        }

        public override T Accept<T>(IControlViewModelVisitor<T> visitor) => visitor.Visit(this);

        public void Save(FileInputData data)
        {
            _presenter.OnSave.Start(data);
        }

        public void Edit()
        {
            _presenter.OnEdit.Start();
        }

        public void Clear()
        {
            _presenter.OnClear.Start();
        }

        public void Initialize(ICameraStrings strings, string prompt, bool canUseCamera, bool processing)
        {
            Strings = strings;
            Prompt = prompt;
            CanUseCamera = canUseCamera;
            Processing = processing;
            // Only Strings gets a notification; Prompt, CanUseCamera and Processing are set
            // without one.
            RaisePropertyChanged(nameof(Strings));
        }

        public Task SetValue(IMaybe<Func<Task<Stream>>> fileStream)
        {
            // File is left as it was; UpdateValue is the call that replaces both File and Value.
            Value = fileStream;
            OnValueUpdated?.Invoke(this, EventArgs.Empty);
            // The work is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }

        public void OnSaveComplete()
        {
            // The presenter reports the end of a save here, and this turns it into the OnClose
            // event for listeners.
            OnClose?.Invoke(this, EventArgs.Empty);
        }

        public Task UpdateValue(FileInputData data, IMaybe<Func<Task<Stream>>> fileStream)
        {
            File = data;
            Value = fileStream;
            OnValueUpdated?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        public void UpdateProcess(bool busy)
        {
            Processing = busy;
            RaisePropertyChanged(nameof(Processing));
        }
    }
}
