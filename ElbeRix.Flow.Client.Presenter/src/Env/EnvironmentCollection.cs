namespace ElbeRix.Flow.Client.Presenter.Env;

/// <summary>
/// The environments a user can choose from in one organisation.
/// </summary>
public record EnvironmentCollection(IReadOnlyList<Environment> Environments, bool IsSearchable, bool HasMultipleOrganizations);
