/*
 * Event data naming the signature control instance whose view has been transitioned to.
 */
using System;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Signature;

namespace Client.ViewModels;

public class TransitionedToSignatureViewEventArgs : EventArgs
{
    public TransitionedToSignatureViewEventArgs(SignatureInstanceId instanceId)
    {
        InstanceId = instanceId;
    }

    public SignatureInstanceId InstanceId { get; }
}
