/*
 * Event data holding the Guid job identifier of a subworkflow execution transition.
 */
using System;

namespace Client.ViewModels;

public class TransitionedToSubworkflowExecutionViewEventArgs : EventArgs
{
    public Guid JobId { get; }

    public TransitionedToSubworkflowExecutionViewEventArgs(Guid jobId)
    {
        JobId = jobId;
    }
}
