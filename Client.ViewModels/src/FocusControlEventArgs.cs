/*
 * Event data that carries the control view model a handler should move focus to.
 */
using System;
using Client.ViewModels.Controls;

namespace Client.ViewModels
{
    public class FocusControlEventArgs : EventArgs
    {
        public ControlViewModel ControlViewModel { get; }
        public FocusControlEventArgs(ControlViewModel controlViewModel)
        {
            ControlViewModel = controlViewModel;
        }
    }
}
