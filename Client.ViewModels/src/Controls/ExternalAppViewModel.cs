/*
 * Shows an external-app entry with a prompt, two texts, an icon and a run flag, all pushed in by
 * the presenter. It keeps no presenter reference, so it sends nothing back apart from the focus
 * handling in the base.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ExternalApp;

namespace Client.ViewModels.Controls
{
    public class ExternalAppViewModel : ControlViewModel, IExternalAppView
    {
        public ExternalAppViewModel(IExternalAppPresenter presenter, Action<IControlPresenter> presenterGotFocus)
            : base(presenter, presenterGotFocus)
        {
            presenter.Enrol(this);
            presenter.OnInitialize.Start();
        }

        public string Prompt { get; private set; }

        public string LargeText { get; private set; }
        public string SmallText { get; private set; }
        public string Icon { get; private set; }
        /// <summary>
        /// Set only by Initialize and UpdateControl, and both are driven by the presenter.
        /// </summary>
        public bool CanRun { get; private set; }

        public override T Accept<T>(IControlViewModelVisitor<T> visitor)
            => visitor.Visit(this);

        public void Initialize(string prompt, string largeText, string smallText, string icon, bool canRun)
        {
            // Sets all five values without raising change notifications.
            Prompt = prompt;
            LargeText = largeText;
            SmallText = smallText;
            Icon = icon;
            CanRun = canRun;
        }

        public void UpdateControl(string largeText, string smallText, bool canRun)
        {
            LargeText = largeText;
            SmallText = smallText;
            CanRun = canRun;
            // Prompt and Icon are not touched, so only the three updated properties are announced.
            RaisePropertyChanged(nameof(LargeText));
            RaisePropertyChanged(nameof(SmallText));
            RaisePropertyChanged(nameof(CanRun));
        }
    }
}
