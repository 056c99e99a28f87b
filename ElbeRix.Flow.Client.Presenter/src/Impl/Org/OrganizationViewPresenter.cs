/*
 * Drives the organisation list. Initialising fetches the organisations, subscribes to logo
 * changes, starts the logo downloads and shows the list, telling the view whether logos are still
 * coming. Choosing an organisation with one environment opens it and goes home, once
 * LeaveConfirmation has settled any unsynced work. Any other organisation leads to its environment
 * selector. All actions share one load mask and one error dispatcher.
 */
using Client.Glossary;
using ElbeRix.Flow.Client.Presenter.Impl.Branding;
using ElbeRix.Flow.Client.Presenter.Impl.Shared;
using ElbeRix.Flow.Client.Presenter.Impl.Shared.ErrorHandling;
using ElbeRix.Flow.Client.Presenter.Languages;
using ElbeRix.Flow.Client.Presenter.Link;
using ElbeRix.Flow.Client.Presenter.Org;
using ElbeRix.Flow.Client.Presenter.Shared;
using ElbeRix.Flow.Client.Presenter.Shared.PresenterActions;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Impl.Org;

/// <summary>
/// The user's organisations with their logos (downloaded while the list shows): choosing one leads to
/// its environments, or opens its only environment and goes home.
/// </summary>
public class OrganizationViewPresenter : IOrganizationViewPresenter
{
    private readonly EnrolledView<IOrganizationView> _view;

    public OrganizationViewPresenter(
        IOrganizationViewQuerist querist,
        IOrganizationViewMutator mutator,
        LogoManager logoManager,
        ILogOutInvoker logOutInvoker,
        ITranslatedStringsResolver translatedStringsResolver,
        IApplicationLinkService applicationLinkService,
        IDialogViewer dialogViewer,
        ILanguageService languageService,
        IUIThreadRunner uiThreadRunner,
        PresenterActionFactory presenterActionFactory)
    {
        _view = new EnrolledView<IOrganizationView>(uiThreadRunner);
        var loadMask = _view.LoadMask((view, busy) => view.UpdateLoadingStatus(busy));
        var errorDispatcher = new ErrorDispatcher(new ErrorMessageConsequenceHandler(dialogViewer), new LoggedOutConsequenceHandler(dialogViewer, logOutInvoker.OnLogOut));
        // Runs a confirmed leave later as its own action under the same mask and error handling,
        // because the dialog answers after the choosing action has returned.
        var later = presenterActionFactory.Create<Func<Task>>(loadMask, errorDispatcher, leave => leave());
        var confirmation = new LeaveConfirmation(dialogViewer, translatedStringsResolver, later.Start, uiThreadRunner);
        OnInitialize = presenterActionFactory.Create(loadMask, errorDispatcher, async () =>
        {
            var organizations = await querist.GetOrganizations();
            // Each logo change is passed on to the view with its completion flag; this
            // subscription is made before the downloads start.
            logoManager.SubscribeToLogoChanges((organization, complete) => _view.Show(view => view.OnLogoChanged(organization, complete)));
            logoManager.Download(organizations.Organizations.Select(organization => organization.Id));
            // The second argument is true when no logo download is running any more at the moment
            // the list is shown.
            await _view.Show(view => view.Started(organizations, !logoManager.IsDownloading()));
        });
        OnSearch = presenterActionFactory.Create<string>(loadMask, errorDispatcher, text =>
            _view.Show(view => view.SearchResult(querist.Search(text), text)));
        OnOrganizationSelected = presenterActionFactory.Create<OrganizationId>(loadMask, errorDispatcher, async organization =>
        {
            // A single environment is opened directly; the query for unsynced work passes it as
            // the next environment.
            if ((await querist.GetOnlyEnvironment(organization)).TryGetValue(out var environment))
                await confirmation.SwitchEnvironment(await querist.LeavesUnsyncedWork(environment), async () =>
                {
                    await mutator.Open(environment);
                    await _view.Show(view => view.TransitionToHomeView());
                });
            else
                await _view.Show(view => view.TransitionToEnvironmentSelector(organization));
        });
        OnLogOut = presenterActionFactory.Create(loadMask, errorDispatcher, async () =>
            await confirmation.LogOut(await querist.LeavesUnsyncedWork(), logOutInvoker));
    }

    public PresenterAction OnInitialize { get; }

    public PresenterAction<string> OnSearch { get; }

    public PresenterAction<OrganizationId> OnOrganizationSelected { get; }

    public PresenterAction OnLogOut { get; }

    /// <summary>
    /// Enrolling does not start OnInitialize.
    /// </summary>
    public Unenroller Enrol(IOrganizationView view) => _view.Enrol(view, _ => { });
}
