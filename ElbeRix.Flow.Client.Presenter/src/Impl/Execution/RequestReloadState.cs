using ElbeRix.Flow.Client.Presenter.Execution;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution;

/// <summary>
/// The reload request state 011 hands to the execution screen. Nothing asks it anything yet, so it holds
/// nothing.
/// </summary>
public sealed class RequestReloadState : IRequestReloadState;
