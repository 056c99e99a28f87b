using ElbeRix.Flow.Client.Presenter.Execution;

namespace ElbeRix.Flow.Client.Presenter.Impl;

/// <summary>
/// The one starter state of the client, which 011 hands to the presenters that start executions and which
/// 008 registers as the same object. Nothing asks it anything yet, so it holds nothing.
/// </summary>
public sealed class ExecutionStarterState : IExecutionStarterState;
