namespace ElbeRix.Flow.Engine.Model;

/// <summary>
/// Where a run of the workflow starts.
/// </summary>
public class EntryPoint : WorkflowStep;
