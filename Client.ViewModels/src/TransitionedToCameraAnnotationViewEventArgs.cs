/*
 * Event data naming the camera instance whose annotation view has been transitioned to.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Camera;
using System;

namespace Client.ViewModels;

public class TransitionedToCameraAnnotationViewEventArgs : EventArgs
{
    public TransitionedToCameraAnnotationViewEventArgs(CameraInstanceId instanceId)
    {
        InstanceId = instanceId;
    }

    public CameraInstanceId InstanceId { get; }
}
