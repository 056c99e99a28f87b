/*
 * Remembers each workflow the inner supplier gives, keyed by app id, version and package, and
 * answers later requests for that key from memory. Plain and transient requests share one cache,
 * so whichever fetched a workflow first answers both kinds.
 */
using System.Collections.Concurrent;
using Client.Glossary;
using ElbeRix.Flow.Engine.Model;

namespace ElbeRix.Flow.Engine;

/// <summary>
/// Supplies each workflow once per app, version and package, whether it came transient or not.
/// </summary>
public sealed class CachingWorkflowSupplier(IWorkflowSupplier inner) : IWorkflowSupplier
{
    /// <summary>
    /// A null version is a key of its own, apart from any explicit version it may stand for.
    /// </summary>
    private readonly ConcurrentDictionary<(AppId, AppVersion?, ApplicationPackageId), Workflow> _workflows = new();

    public ValueTask<Workflow> SupplyWorkflowAsync(AppId id, AppVersion? version, ApplicationPackageId packageId) =>
        Supply(id, version, packageId, inner.SupplyWorkflowAsync);

    public ValueTask<Workflow> SupplyWorkflowTransientAsync(AppId id, AppVersion? version, ApplicationPackageId packageId) =>
        Supply(id, version, packageId, inner.SupplyWorkflowTransientAsync);

    private async ValueTask<Workflow> Supply(AppId id, AppVersion? version, ApplicationPackageId packageId,
        Func<AppId, AppVersion?, ApplicationPackageId, ValueTask<Workflow>> supply) =>
        _workflows.TryGetValue((id, version, packageId), out var workflow)
            ? workflow
            : _workflows[(id, version, packageId)] = await supply(id, version, packageId);
}
