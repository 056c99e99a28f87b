using ElbeRix.Flow.Client.Presenter.Execution.Controls.Link;

namespace ElbeRix.Flow.Client.Presenter.Shared;

/// <summary>
/// Opens a link of a workflow's link control: a web page, a mail or a phone number.
/// </summary>
public interface ILinkHandlingService
{
    void HandleLink(string uri, LinkType type);
}
