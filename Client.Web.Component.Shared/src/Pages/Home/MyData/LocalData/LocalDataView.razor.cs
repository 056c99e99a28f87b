/*
 * Lays out the local data page: an info text, then a grid with the application list on the left
 * and the selected application's local data on the right, then a button that starts downloading
 * everything. The selected application is kept only in _applicationWithLocalDataId. A click in the
 * list stores it, asks the current resource view to update its badge, and re-renders. That render
 * replaces the skeleton on the right with a LocalDataResourceView keyed by the selected id.
 */
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Home.MyData.LocalData
{
    public class LocalDataView : PresenterViewComponentBase<LocalDataViewModel, ILocalDataView, ILocalDataViewPresenter>
    {
        [Inject]
        private SingleTranslationResolver<IMyDataStrings> MyDataStrings { get; set; } = default!;

        [Inject]
        private IIconSvgHelper IconSvgHelper { get; set; } = default!;

        private LocalDataResourceView? _localDataResourceView;

        /// <summary>
        /// Starts as none, so the right column shows LocalDataResourceViewSkeleton until the first
        /// application click; nothing in this component sets it back to none.
        /// </summary>
        private ElbeRix.Framework.Util.IMaybe<Client.Glossary.AppId> _applicationWithLocalDataId
            = new ElbeRix.Framework.Util.None<Client.Glossary.AppId>();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "myDataDownloadButtonContainer");
            builder.OpenComponent<MudText>(3);
            builder.AddComponentParameter(4, "Class", "localDataInfoText");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
                content.AddContent(6, MyDataStrings.Strings.LocalDataInfoText)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(7, "\r\n    ");

            builder.OpenComponent<MudGrid>(8);
            builder.AddComponentParameter(9, "Class", "myDataViewContainer");
            // The grid content uses sequence numbers 11 to 37, so the elements after the grid
            // continue from 38.
            builder.AddAttribute(10, "ChildContent", (RenderFragment)RenderGridContent);
            builder.CloseComponent();

            builder.AddMarkupContent(38, "\r\n    ");

            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "localDataDownloadAllButtonContainer");
            builder.OpenComponent<MudButton>(41);
            builder.AddComponentParameter(42, "Variant", Variant.Filled);
            builder.AddComponentParameter(43, "Color", Color.Primary);
            builder.AddComponentParameter(44, "StartIcon", IconSvgHelper.GetIconMain("cloud_arrow_down", "currentColor").IconSvgData.Paths);
            builder.AddComponentParameter(45, "IconClass", "localDataDownloadAllButtonIcon");
            builder.AddComponentParameter(46, "Class", "localDataDownloadAllButton");
            builder.AddComponentParameter(47, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DownloadPreloadData));
            builder.AddAttribute(48, "ChildContent", (RenderFragment)(content =>
                content.AddContent(49, MyDataStrings.Strings.DownloadEverything)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void RenderGridContent(RenderTreeBuilder grid)
        {
            grid.OpenComponent<MudItem>(11);
            // On xs and sm screens both items take all 12 columns and stack; from md up they split
            // the row 4 and 8 columns side by side.
            grid.AddComponentParameter(12, "xs", 12);
            grid.AddComponentParameter(13, "sm", 12);
            grid.AddComponentParameter(14, "md", 4);
            grid.AddComponentParameter(15, "lg", 4);
            grid.AddComponentParameter(16, "xl", 4);
            grid.AddComponentParameter(17, "xxl", 4);
            grid.AddComponentParameter(18, "Class", "myDataViewApplicationOuterContainer");
            grid.AddAttribute(19, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<LocalDataApplicationView>(20);
                item.AddComponentParameter(21, "LocalDataViewModel", ComponentViewModel);
                // The list receives the current selection and reports clicks through
                // OnApplicationWithLocalDataClicked, which is the only place where the selection
                // changes.
                item.AddComponentParameter(22, "SelectedAppId", _applicationWithLocalDataId);
                item.AddComponentParameter(23, "OnClick", new Action<Client.Glossary.AppId>(OnApplicationWithLocalDataClicked));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.AddMarkupContent(24, "\r\n        ");

            grid.OpenComponent<MudItem>(25);
            grid.AddComponentParameter(26, "xs", 12);
            grid.AddComponentParameter(27, "sm", 12);
            grid.AddComponentParameter(28, "md", 8);
            grid.AddComponentParameter(29, "lg", 8);
            grid.AddComponentParameter(30, "xl", 8);
            grid.AddComponentParameter(31, "xxl", 8);
            grid.AddComponentParameter(32, "Class", "myDataViewLocalDataOuterContainer");
            grid.AddAttribute(33, "ChildContent", (RenderFragment)(item =>
            {
                if (_applicationWithLocalDataId.TryGetValue(out var appId))
                {
                    item.OpenComponent<LocalDataResourceView>(34);
                    item.AddComponentParameter(35, "ApplicationWithLocalDataId", appId);
                    // Keying by appId makes Blazor create a new resource view when the selected id
                    // changes, instead of passing the new id to the old instance; the capture
                    // below then points _localDataResourceView at the new instance.
                    item.SetKey(appId);
                    item.AddComponentReferenceCapture(36, reference => _localDataResourceView = (LocalDataResourceView)reference);
                    item.CloseComponent();
                    // Returning here means the skeleton below renders only while nothing is
                    // selected.
                    return;
                }

                item.OpenComponent<LocalDataResourceViewSkeleton>(37);
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }

        private void OnApplicationWithLocalDataClicked(Client.Glossary.AppId appId)
        {
            // Selecting the id that is already selected still stores a new Some, requests the
            // badge update and re-renders.
            _applicationWithLocalDataId = new ElbeRix.Framework.Util.Some<Client.Glossary.AppId>(appId);
            // This runs before the re-render, so it reaches the instance captured by the previous
            // render, which is the one for the earlier selection. On the first click that field is
            // still null, so the call is skipped.
            _localDataResourceView?.UpdateLocalDataBadge();
            StateHasChanged();
        }

        private void DownloadPreloadData()
        {
            // Hands the work to the view model, which is also passed to LocalDataApplicationView
            // as LocalDataViewModel; this method does not call StateHasChanged itself.
            ComponentViewModel.StartDownloadingLocalDataResources();
        }
    }
}
