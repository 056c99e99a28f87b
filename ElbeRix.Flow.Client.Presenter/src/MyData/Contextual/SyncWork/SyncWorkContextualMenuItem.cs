/*
 * One sync work menu entry, carrying nothing but its text.
 */
namespace ElbeRix.Flow.Client.Presenter.MyData.Contextual.SyncWork;

public record SyncWorkContextualMenuItem(string Text);
