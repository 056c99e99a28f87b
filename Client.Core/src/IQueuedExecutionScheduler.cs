/*
 * Accepts execution groups to queue by execution id and exposes the currently ongoing runner,
 * raising an event when it changes.
 */
using Client.Glossary;
using ElbeRix.Framework.Util;

namespace Client.Core;

public interface IQueuedExecutionScheduler
{
    IMaybe<IQueuedExecutionRunner> CurrentlyOngoingRunner { get; }
    event EventHandler<OngoingRunnerChangedEventArgs>? OngoingRunnerChanged;
    void QueueExecutionGroup(ExecutionId executionId);
}
