/*
 * Event data holding the Guid of the errand list being transitioned to.
 */
using System;

namespace Client.ViewModels;

public class TransitionedToErrandListViewEventArgs : EventArgs
{
    public Guid ErrandListId { get; }

    public TransitionedToErrandListViewEventArgs(Guid errandListId)
    {
        ErrandListId = errandListId;
    }
}
