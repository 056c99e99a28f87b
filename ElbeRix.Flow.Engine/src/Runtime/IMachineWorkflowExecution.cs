namespace ElbeRix.Flow.Engine.Runtime;

public interface IMachineWorkflowExecution
{
    /// <summary>
    /// Runs to the end; throws <see cref="MachineWorkflowFailureException"/> when a step fails.
    /// </summary>
    Task<MachineWorkflowExecution.RunResult?> RunAsync(CancellationToken cancellationToken);
}
