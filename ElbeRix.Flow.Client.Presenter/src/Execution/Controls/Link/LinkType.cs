/*
 * Kind of a link, passed to the link view at initialization.
 */
namespace ElbeRix.Flow.Client.Presenter.Execution.Controls.Link;

public enum LinkType
{
    Address,
    Phone,
    Mail,
    Http,
    Https
}
