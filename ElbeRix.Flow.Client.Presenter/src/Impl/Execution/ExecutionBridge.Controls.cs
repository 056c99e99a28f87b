using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Impl.Execution.Controls;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Flow.Engine.Model.Steps.Controls;
using ElbeRix.Flow.Engine.Runtime;
using ElbeRix.Flow.Engine.Runtime.UI;
using ElbeRix.Flow.Engine.Scripting;
using ElbeRix.Framework.Util;
using Engine.Scripting2.Runtime;

namespace ElbeRix.Flow.Client.Presenter.Impl.Execution;

/// <summary>
/// The job as the step's controls use it: binary values are saved through the engine's treasurer
/// of the execution (Client.Core's vault; a machine step uploads them to the server as it passes
/// them on), and errands run as sub-workflow jobs of it (their state under the job's sub-task
/// storage), each opened in its own execution view.
/// </summary>
public partial class ExecutionBridge : IControlExecution
{
    public async Task<Value> SaveBinary(Func<Task<Stream>> content)
    {
        var storage = new StorageToTreasureAdapter(job.ExecutionContext.Treasurer);
        var id = StorageToReadonlyTreasureAdapter.ToStorageEntryId(new TreasureId(Guid.NewGuid()));
        long size = 0;
        await storage.Save(id, async target =>
        {
            await using var source = await content();
            var buffer = new byte[81920];
            for (int read; (read = await source.ReadAsync(buffer)) > 0; size += read)
                await target.WriteAsync(buffer.AsMemory(0, read));
        });
        return ValueFactory.Instance.Binary(storage, id, size);
    }

    public async Task<ExecutionId> StartErrand(AppId workflow, string title, IReadOnlyDictionary<string, Value> values)
    {
        var supplier = job.CreateEmbeddedWorkflowSupplier();
        var errandWorkflow = await supplier.SupplyWorkflowAsync(workflow, null, job.ExecutionContext.PackageId);
        var execution = await UserWorkflowExecution.Create(errandWorkflow.EntryPoints.OfType<UserEntryPoint>().First(), job.ExecutionContext, supplier,
            job.GetModuleSupplier(), job.AppLogger, new DictionaryEnvironment<Value>(values));
        return (await job.CreateSubWorkflowJob(execution, title, Actually.No<string>())).ExecutionId;
    }

    /// <summary>
    /// A sub-workflow that ran an errand gives, at its end, the values it ended with to its errand
    /// in the sub-task of the step its parent rests at.
    /// </summary>
    private void EndErrand()
    {
        if (!job.IsAtEOW || !job.ParentJob.TryGetValue(out var parent) || parent.CurrentUserStepInstance is not { } step)
            return;
        foreach (var subTask in step.InteractionItems.OfType<InputInteractionItem>().Where(item => item.Control.Kind == ControlKind.SubTask))
            subTask.Value = Errands.Ended(subTask.Value, job.ExecutionId, job.CurrentExecutionState.Variables);
    }
}
