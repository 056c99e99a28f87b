using Client.Core;
using Client.Core.Applications;
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Client.Presenter.Services;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.NavApp;

/// <summary>
/// Starts navigable apps: with the packages reloaded, a navigable app of the environment gives the
/// start parameters of its view (its version and package), and the view of an earlier start is let
/// go so the next one is built anew. Any other app is none of its business.
/// </summary>
public class NavAppService
{
    private readonly IApplicationStateReader _applicationStateReader;
    private readonly IReloadService _reloadService;
    private readonly Action _forgetStartedView;

    public NavAppService(ITranslatedStringsResolver translatedStringsResolver, IApplicationStateReader applicationStateReader,
        IReloadService reloadService, Action forgetStartedView)
    {
        _applicationStateReader = applicationStateReader;
        _reloadService = reloadService;
        _forgetStartedView = forgetStartedView;
    }

    public async Task<IMaybe<NavAppExecutionStartParameters>> TryStart(AppId appId)
    {
        var clientState = _applicationStateReader.GetClientContainer()
            .Otherwise(() => throw new InvalidOperationException("No environment is open to start an app in."));
        await _reloadService.ReloadPackages(clientState, CancellationToken.None);
        var start = clientState.GetState().FindApp(appId)
            .Bind(found => found.app.Architecture == AppArchitectureType.Navigational
                ? new NavAppExecutionStartParameters(new AppVersionReference(found.app.AppId, found.app.VersionId), found.package.Id).ToSome()
                : Actually.No<NavAppExecutionStartParameters>());
        start.IfSome(_ => _forgetStartedView());
        return start;
    }
}
