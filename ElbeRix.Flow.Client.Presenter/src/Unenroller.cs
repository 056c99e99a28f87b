namespace ElbeRix.Flow.Client.Presenter;

/// <summary>
/// Releases a view from the presenter it enrolled with; the presenter gives the release when it
/// takes the view.
/// </summary>
public class Unenroller(Action unenrol)
{
    public void Unenrol() => unenrol();
}
