/*
 * Event data for a transition to an execution view, carrying an optional inbox app reference as a
 * maybe.
 */
using System;
using ElbeRix.Framework.Util;
using ElbeRix.Flow.Client.Presenter.Home.Inboxes;
using ElbeRix.Flow.Client.Presenter.MyData;
using Client.Glossary;

namespace Client.ViewModels;

public class TransitionedToExecutionViewEventArgs : EventArgs
{
    public TransitionedToExecutionViewEventArgs(ExecutionId executionId, AppVersionReference? inboxAppReference = null)
    {
        ExecutionId = executionId;
        // A null argument becomes None and a value becomes Some, so handlers never see null.
        IMaybe<AppVersionReference> reference = new None<AppVersionReference>();
        if(inboxAppReference.HasValue) reference = new Some<AppVersionReference>(inboxAppReference.Value);
        InboxAppReference = reference;
    }

    public ExecutionId ExecutionId { get; }
    public IMaybe<AppVersionReference> InboxAppReference { get; }
}
