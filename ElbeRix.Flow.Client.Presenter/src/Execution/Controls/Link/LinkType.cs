namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Link;

public enum LinkType
{
    Web,
    Email,
    Phone
}
