using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using System;


namespace Client.ViewModels.Controls
{
    /// <summary>
    /// A temporary value for all presenters that we have not yet written views for.
    /// </summary>
    public class PlaceholderViewModel : ControlViewModel
    {
        /// <summary>
        /// Kept only to name the control; no Enrol or OnInitialize, so the presenter never gets a
        /// view.
        /// </summary>
        private readonly IControlPresenter _presenter;

        public PlaceholderViewModel(IControlPresenter presenter, Action<IControlPresenter> presenterGotFocus) : base(presenter, presenterGotFocus)
        {
            _presenter = presenter;
        }

        public override T Accept<T>(IControlViewModelVisitor<T> visitor)
        {
            return visitor.Visit(this);
        }

        /// <summary>
        /// The type name minus "Presenter" and "View", e.g. ChartViewPresenter becomes Chart.
        /// </summary>
        public string? Text => _presenter.GetType().Name.Replace("Presenter", string.Empty).Replace("View", string.Empty);
    }
}
