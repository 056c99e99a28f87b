/*
 * Carries the app, the preload reference and whether processing of that reference has just started
 * (true) or finished (false) to handlers of status-change events.
 */
using Client.Glossary;

namespace Client.Core;

public class PreloadProcessChangedEventArgs : EventArgs
{
    public App App { get; }

    public PreloadReference PreloadReference { get; }

    public bool IsProcessing { get; }

    public PreloadProcessChangedEventArgs(App app, PreloadReference preloadReference, bool isProcessing)
    {
        App = app;
        PreloadReference = preloadReference;
        IsProcessing = isProcessing;
    }
}
