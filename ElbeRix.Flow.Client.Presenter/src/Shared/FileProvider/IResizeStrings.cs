using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Shared.FileProvider;

/// <summary>
/// Labels for the FileSizeMode choices Small, Medium, Large and ActualSize, plus Cancel.
/// </summary>
public interface IResizeStrings : IStrings
{
    string Cancel { get; }
    string ResizeActualSize { get; }
    string ResizeLarge { get; }
    string ResizeMedium { get; }
    string ResizeSmall { get; }
}
