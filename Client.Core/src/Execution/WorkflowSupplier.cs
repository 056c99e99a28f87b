/*
 * Resolves a workflow for an app id, optional version and package id through the app supplier, and
 * throws ArgumentException naming the version and id when none comes back. The two methods differ
 * only in calling GetApp versus GetAppFromStorageOrTransient.
 */
using Client.Glossary;
using ElbeRix.Flow.Engine;
using ElbeRix.Flow.Engine.Model;
using ElbeRix.Framework.Util;

namespace Client.Core.Execution;

public class WorkflowSupplier : IWorkflowSupplier
{
    private readonly IAppSupplier _appSupplier;

    public WorkflowSupplier(IAppSupplier appSupplier)
    {
        _appSupplier = appSupplier;
    }

    public async ValueTask<Workflow> SupplyWorkflowAsync(AppId id,
        AppVersion? version, ApplicationPackageId packageId)
    {
        // A null version becomes the default AppVersion before it is turned into a content key;
        // TryGetValue reports whether a workflow came back.
        var app = (await _appSupplier.GetApp(id, version.GetValueOrDefault().ToContentKey(), packageId)).TryGetValue(out var workflow);
        if (!app) throw new ArgumentException($"The application could not be found with Version: {version} and Id: {id}");
        return workflow!;
    }

    public async ValueTask<Workflow> SupplyWorkflowTransientAsync(AppId id,
        AppVersion? version,
        ApplicationPackageId packageId)
    {
        var app = (await _appSupplier.GetAppFromStorageOrTransient(id, version.GetValueOrDefault().ToContentKey(), packageId)).TryGetValue(out var workflow);
        if (!app) throw new ArgumentException($"The application could not be found with Version: {version} and Id: {id}");
        return workflow!;
    }
}
