/*
 * Texts of the organisation picker: a selection prompt and the sign-out label.
 */
using ElbeRix.Flow.Strings;

namespace ElbeRix.Flow.Client.Presenter.Org;

public interface IOrganizationViewStrings : IStrings
{
    string SelectOrganizationText { get; }
    string SignOut { get; }
}
