namespace ElbeRix.Flow.Client.Presenter.Env;

/// <summary>
/// The organisations and environments the signed-in user may use.
/// </summary>
public interface ICustomerEnvironmentsProvider;
