using Client.Glossary;
using ElbeRix.Flow.Engine.Model;

namespace ElbeRix.Flow.Engine;

/// <summary>
/// Supplies the workflows embedded in a workflow by their app id (and version, when one is asked for);
/// any other from the inner supplier.
/// </summary>
public sealed class EmbeddedWorkflowSupplier(Workflow workflow, IWorkflowSupplier inner) : IWorkflowSupplier
{
    public ValueTask<Workflow> SupplyWorkflowAsync(AppId id, AppVersion? version, ApplicationPackageId packageId) =>
        Embedded(id, version) is { } embedded ? new(embedded) : inner.SupplyWorkflowAsync(id, version, packageId);

    public ValueTask<Workflow> SupplyWorkflowTransientAsync(AppId id, AppVersion? version, ApplicationPackageId packageId) =>
        Embedded(id, version) is { } embedded ? new(embedded) : inner.SupplyWorkflowTransientAsync(id, version, packageId);

    private Workflow? Embedded(AppId id, AppVersion? version) =>
        workflow.EmbeddedWorkflows.FirstOrDefault(w => w.AppId == id && (version == null || w.AppVersion == version));
}
