using System.Threading.Tasks;
using Client.Core;
using Client.Glossary;
using Client.Core.Error;
using Client.Core.Session;
using ElbeRix.Framework.Util;

namespace Client.Core.Execution;

/// <summary>
/// An initialized NavApp ready to run: workflow definition together with app metadata (title, color).
/// </summary>
/// <param name="NavAppWorkflow">The deserialized NavApp workflow.</param>
/// <param name="Title">The app title from metadata.</param>
/// <param name="Color">The app accent color from metadata.</param>
public record NavAppExecution(NavAppWorkflow NavAppWorkflow, string Title, string Color);

/// <summary>
/// <see cref="INavAppExecutionFactory"/> implementation that fetches the NavApp workflow from the app supplier
/// (respecting the dev flag from client state) and pairs it with version metadata from client state.
/// </summary>
public class NavAppExecutionFactory : INavAppExecutionFactory
{
    private readonly IAppSupplier _appSupplier;
    private readonly IClientStateContainer _clientStateContainer;

    public NavAppExecutionFactory(IAppSupplier appSupplier, IClientStateContainer clientStateContainer)
    {
        _appSupplier = appSupplier;
        _clientStateContainer = clientStateContainer;
    }

    public async Task<NavAppExecution> CreateNavAppExecution(
        AppVersionReference appVersionReference,
        ApplicationPackageId applicationPackageId)
    {
        // The workflow is fetched first so that a missing definition is reported as
        // NavAppWorkflowNotFoundException rather than as missing metadata.
        var workflowMaybe = await GetNavAppWorkflow(appVersionReference, applicationPackageId);
        if (!workflowMaybe.TryGetValue(out var workflow))
            throw new NavAppWorkflowNotFoundException(
                $"NavApp workflow not found: {appVersionReference}, {applicationPackageId}");

        var clientState = _clientStateContainer.GetState();
        if (!clientState.FindAppWithVersion(appVersionReference).TryGetValue(out var appWithPackageId))
            throw new AppVersionNotFoundException(
                $"NavApp metadata not found in client state: {appVersionReference}");

        // Only the app part is used; the package id from client state is discarded in favour of
        // the one passed in.
        var (app, _) = appWithPackageId;
        // Both the workflow and the metadata must resolve; a missing workflow throws before client
        // state is read, so metadata lookup never runs for an absent workflow.
        return new NavAppExecution(workflow, app.Title, app.Color);
    }

    /// <summary>
    /// In a dev session the transient fetch is used instead of the normal one; when the session
    /// state has no value, SelectOrFalse yields false and the normal path is taken.
    /// </summary>
    private Task<IMaybe<NavAppWorkflow>> GetNavAppWorkflow(
        AppVersionReference appRef,
        ApplicationPackageId applicationPackageId) =>
        !_clientStateContainer.GetSessionStateContainer().GetState().SelectOrFalse(x => x.IsDev())
            ? _appSupplier.GetNavAppWorkflow(appRef.AppId, appRef.AppVersion.ToContentKey(), applicationPackageId)
            : _appSupplier.GetNavAppWorkflowTransient(appRef.AppId, appRef.AppVersion.ToContentKey(), applicationPackageId);
}
