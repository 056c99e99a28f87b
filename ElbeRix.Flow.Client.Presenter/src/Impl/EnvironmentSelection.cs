using Client.Core;
using ElbeRix.Flow.Client.Presenter.Shared;

namespace ElbeRix.Flow.Client.Presenter.Impl;

/// <summary>
/// Tells its subscribers of each environment the user opens.
/// </summary>
public class EnvironmentSelection : Receiver<CustomerEnvironment>;
