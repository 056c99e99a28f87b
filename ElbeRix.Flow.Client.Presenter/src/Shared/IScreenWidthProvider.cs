/*
 * Gives the screen width as a whole number through one method.
 */
namespace ElbeRix.Flow.Client.Presenter.Shared;

public interface IScreenWidthProvider
{
    int ScreenWidth();
}
