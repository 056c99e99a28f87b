/*
 * Groups the control view models shown in one row together with the row's position.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls;
using System.Collections.Generic;


namespace Client.ViewModels.Controls
{
    public class RowViewModel
    {
        public RowViewModel(IReadOnlyList<ControlViewModel> controls, int index)
        {
            Controls = controls;
            Index = index;
        }

        public IReadOnlyList<ControlViewModel> Controls { get; }
        public int Index { get; }
        public ControlViewModel First => Controls[0];
        /// <summary>
        /// Second needs at least two controls in the list, and First needs at least one.
        /// </summary>
        public ControlViewModel Second => Controls[1];
    }
}
