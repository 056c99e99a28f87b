namespace ElbeRix.Flow.Client.Presenter.Org;

/// <summary>
/// The organisations a user can choose from.
/// </summary>
public record OrganizationCollection(IReadOnlyList<Organization> Organizations, bool IsSearchable);

/// <summary>
/// Where the organisation's logo is read from, if it has one.
/// </summary>
public record OrganizationLogoSource(string Path)
{
    public static readonly OrganizationLogoSource None = new(string.Empty);
}
