/*
 * Builds the nav app services over the composition's shared session, channel and resolver.
 * CreateNavAppService wires a reload service that fetches over the channel in the resolver's
 * current language. CreateNavAppExecutionViewPresenter assembles the library, download, reading,
 * execution and layout chain behind one execution presenter. Each call constructs new instances,
 * so two presenters share only the composition-level services and the library folder on disk.
 */
using System.Text.Json;
using Client.Core;
using Client.Core.Applications;
using Client.Core.Contract;
using Client.Core.Execution;
using Client.Core.Network;
using Client.Core.Network.Endpoints;
using Client.Shared.FlexboxEngine;
using ElbeRix.Flow.Client.Presenter.Impl.NavApp;
using ElbeRix.Flow.Client.Presenter.NavApp;
using ElbeRix.Flow.Engine.Json;
using ElbeRix.Framework.Storage;
using ElbeRix.Framework.Util;

namespace ElbeRix.Flow.Client.Presenter.Tests;

public sealed partial class Composition
{
    /// <summary>
    /// 011's CreateNavAppService, its reload service bringing the environment's packages from the server.
    /// </summary>
    public NavAppService CreateNavAppService(Action clearNavAppExecutionPresenter) =>
        new(Resolver, ApplicationState, new ReloadService(Channel, new CloudRequests(), Resolver.GetCurrentLanguageCode), clearNavAppExecutionPresenter);

    /// <summary>
    /// 011's CreateNavAppExecutionViewPresenter: the app supplier downloads into a library in the folder.
    /// </summary>
    public NavAppExecutionViewPresenter CreateNavAppExecutionViewPresenter(NavAppExecutionStartParameters startParameters, INavAppComponentMeasurer measurer)
    {
        var library = new LibraryItemStorage(IOFilePersistentStorage.Create(Path.Combine(Folder, "library")),
            new EnvironmentKeyProvider(ApplicationState.GetSessionStateReader));
        var appSupplier = new AppSupplier(library, new SequentialAppStreamReader(new JsonPackingKit()), new NavAppWorkflowStreamReader(),
            new LibraryItemDownloadService(library, Channel, new CloudRequests(), new AsyncResourceManager<LibraryDownloadCompositeKey>()),
            new GlobalCancellationState());
        var bridge = new NavAppExecutionViewBridge(startParameters,
            new NavAppExecutionFactory(appSupplier, ApplicationState.GetClientContainer().Otherwise(() => throw new InvalidOperationException("No environment."))),
            new NavAppLayoutEvaluator(FlexLayoutEngine.Default, measurer));
        // The same bridge object fills two of the presenter's parameters, so both of those roles
        // are served by one instance.
        return new NavAppExecutionViewPresenter(Ui, bridge, bridge, Dialogs, Resolver, Actions);
    }
}
