/*
 * Event data naming the list-selection control instance whose view has been transitioned to.
 */
using System;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.ListSelection;

namespace Client.ViewModels;

public class TransitionedToListSelectionViewEventArgs : EventArgs
{
    public TransitionedToListSelectionViewEventArgs(ListSelectionInstanceId instanceId)
    {
        InstanceId = instanceId;
    }

    public ListSelectionInstanceId InstanceId { get; }
}
