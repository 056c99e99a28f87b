/*
 * Lists the applications of a LocalDataViewModel as clickable rows, each hosting a
 * LocalDataApplication. While the list is null or the view model is busy, it shows ten skeleton
 * placeholders instead. The parent owns selection: SelectedAppId decides which row gets the
 * selected class, and the OnClick parameter is called both when the view model raises
 * RaiseApplicationChanged and once automatically for the first application. Handlers attached in
 * OnInitializedAsync are removed in Dispose.
 */
using Client.Glossary;
using Client.ViewModels;
using ElbeRix.Framework.Util;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.ComponentModel;
using Microsoft.AspNetCore.Components.Web;

namespace Client.Web.Component.Shared.Pages.Home.MyData.LocalData
{
    public class LocalDataApplicationView : ComponentBase, IDisposable
    {
        [Parameter, EditorRequired] 
        public LocalDataViewModel LocalDataViewModel { get; set; } = null!;

        [Parameter, EditorRequired]
        public Action<AppId> OnClick { get; set; } = null!;

        [Parameter, EditorRequired]
        public IMaybe<AppId> SelectedAppId { get; set; } = new None<AppId>();

        /// <summary>
        /// Stays None until the first application has been auto-selected, which stops
        /// OnAfterRenderAsync from selecting again on later renders.
        /// </summary>
        private IMaybe<AppId> _applicationWithLocalDataId = new None<AppId>();


        /// <summary>
        /// Runs after every render. While the list is null or empty it keeps checking; the first
        /// render that sees a list such as [A, B] stores A's id and calls OnClick(A.AppId).
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (_applicationWithLocalDataId.IsNone())
            { 
                if(LocalDataViewModel.ApplicationsWithLocalData?.Count > 0 &&
                   LocalDataViewModel.ApplicationsWithLocalData.FirstOrNone()
                       .TryGetValue(out var appWithLocalData))
                {
                    _applicationWithLocalDataId = new Some<AppId>(appWithLocalData.AppId);
                    OnClick(appWithLocalData.AppId);
                }
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            LocalDataViewModel.PropertyChanged += StateHasChanged;
            LocalDataViewModel.RaiseApplicationChanged += OnAppWithLocalDataClicked;
        }

        /// <summary>
        /// Inside this method, the method group resolves to ComponentBase's parameterless
        /// StateHasChanged, because this two-argument overload does not fit InvokeAsync's delegate.
        /// </summary>
        private void StateHasChanged(object sender, PropertyChangedEventArgs e)
        {
            InvokeAsync(StateHasChanged);
        }
        
        private void OnAppWithLocalDataClicked(object sender, AppId appId)
        {
            OnClick(appId);
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "myDataViewApplicationInnerContainer");
            if (LocalDataViewModel.ApplicationsWithLocalData is not null &&
                    !LocalDataViewModel.IsBusy)
            {
                foreach (var localDataAppInfoViewModel in LocalDataViewModel.ApplicationsWithLocalData)
                {
                    __builder.OpenElement(2, "div");
                    __builder.AddAttribute(3, "class", GetApplicationClass(localDataAppInfoViewModel.AppId));
                    // A click calls the item view model's Click. Within this class, OnClick is
                    // reached only from the auto-selection and the RaiseApplicationChanged
                    // handler.
                    __builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>((object) this, new Action(localDataAppInfoViewModel.Click)));
                    __builder.OpenComponent(5, typeof (LocalDataApplication));
            __builder.AddComponentParameter(6, "ViewModel", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Client.ViewModels.LocalDataApplicationItemViewModel>(localDataAppInfoViewModel));
                    __builder.CloseComponent();
                    __builder.CloseElement();
                }
            } else {
                // Ten placeholders share sequence number 7, because the loop body is one position
                // in the tree.
                for(int i = 0; i < 10; i++)
                {
                    __builder.OpenComponent<MyDataSkeletonApplication>(7);
                    __builder.CloseComponent();
                    
                }
            }
            __builder.CloseElement();
        }

        private string GetApplicationClass(AppId applicationAppId)
        {
            // When SelectedAppId is None, every row gets the plain container class.
            if (SelectedAppId.TryGetValue(out var selectedAppId) && applicationAppId == selectedAppId)
            {
                return "myDataApplicationContainerSelected";
            }  
            return "myDataApplicationContainer";
        }

        public void Dispose()
        {
            LocalDataViewModel.PropertyChanged -= StateHasChanged;
            LocalDataViewModel.RaiseApplicationChanged -= OnAppWithLocalDataClicked;
        }
    }
}
