/*
 * Texts for application links; the interface adds no members to IStrings.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Link;

public interface IApplicationLinkStrings : IStrings
{
}
