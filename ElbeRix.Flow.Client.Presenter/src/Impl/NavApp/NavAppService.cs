using Client.Core;
using Client.Core.Applications;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.ErrorHandling;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.NavApp;

/// <summary>
/// Starts nav apps for the application service: finds the app's current version and package in the
/// environment's client state (reloading the packages once when the app is not there yet) and lets go of
/// the nav app screen's presenter of an earlier start, so the screen opened with the answer runs the app
/// afresh. Any other app is none of its business.
/// </summary>
public class NavAppService(
    ITranslatedStringsResolver translatedStringsResolver,
    IApplicationStateReader applicationStateReader,
    IReloadService reloadService,
    Action clearNavAppExecutionPresenter)
{
    /// <summary>
    /// The start parameters of a nav app; none for an app of another architecture, which the application
    /// service starts as a sequential app.
    /// </summary>
    public async Task<IMaybe<NavAppExecutionStartParameters>> TryStart(AppId appId)
    {
        var clientStateContainer = applicationStateReader.GetClientContainer().Otherwise(() =>
            throw new FailureMessageException(translatedStringsResolver.Resolve<IFailureStrings>().NotFound));
        if (!Find(clientStateContainer, appId).IsSome())
            await reloadService.ReloadPackages(clientStateContainer, CancellationToken.None);
        if (!Find(clientStateContainer, appId).TryGetValue(out var found))
            return Actually.No<NavAppExecutionStartParameters>();
        clearNavAppExecutionPresenter();
        return new NavAppExecutionStartParameters(new AppVersionReference(found.app.AppId, found.app.VersionId), found.package.Id).ToSome();
    }

    private static IMaybe<(AppPackage package, App app)> Find(IClientStateContainer clientStateContainer, AppId appId) =>
        clientStateContainer.GetState().FindApp(appId).Bind(found =>
            found.app.Architecture == AppArchitectureType.Navigational ? found.ToSome() : Actually.No<(AppPackage, App)>());
}
