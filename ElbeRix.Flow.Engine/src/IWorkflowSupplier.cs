using Client.Glossary;
using ElbeRix.Flow.Engine.Model;

namespace ElbeRix.Flow.Engine;

/// <summary>
/// Supplies workflows by app; without a version the current one. The transient form may fetch one that
/// is not kept on the device.
/// </summary>
public interface IWorkflowSupplier
{
    ValueTask<Workflow> SupplyWorkflowAsync(AppId id, AppVersion? version, ApplicationPackageId packageId);
    ValueTask<Workflow> SupplyWorkflowTransientAsync(AppId id, AppVersion? version, ApplicationPackageId packageId);
}
