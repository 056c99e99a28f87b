namespace Client.Web.Component.Shared;

public static class ActionExtensions
{
    /// <summary>
    /// Returns an action that runs <paramref name="action"/> once, <paramref name="milliseconds"/>
    /// after its last call; every call in between restarts the wait. The action runs on a
    /// thread-pool thread.
    /// </summary>
    public static Action Debounce(Action action, int milliseconds)
    {
        var timer = new Timer(_ => action(), null, Timeout.Infinite, Timeout.Infinite);
        return () => timer.Change(milliseconds, Timeout.Infinite);
    }
}
