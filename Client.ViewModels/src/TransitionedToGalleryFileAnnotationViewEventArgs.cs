/*
 * Event data for a gallery file annotation transition, giving the file instance's Guid and its
 * extension type.
 */
using ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File;
using System;

namespace Client.ViewModels;

public class TransitionedToGalleryFileAnnotationViewEventArgs : EventArgs
{
    public TransitionedToGalleryFileAnnotationViewEventArgs(Guid instanceId, FileExtensionType fileExtensionType)
    {
        InstanceId = instanceId;
        FileExtensionType = fileExtensionType;
    }

    public Guid InstanceId { get; }

    public FileExtensionType FileExtensionType { get;  }
}
