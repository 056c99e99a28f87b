namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.FileGallery.File;

/// <summary>
/// The tools a picture of a file gallery may be annotated with.
/// </summary>
[Flags]
public enum AnnotationSupports
{
    PEN = 1
}
