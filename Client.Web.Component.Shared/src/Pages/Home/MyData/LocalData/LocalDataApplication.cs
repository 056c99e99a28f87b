/*
 * Renders one row for a locally stored application: a coloured icon tile, the title, a localized
 * status text, and a status indicator that is a spinner while downloading and an icon otherwise.
 * All displayed data comes from the ViewModel parameter. OnInitialized subscribes to the view
 * model's PropertyChanged so any change rerenders the row, and Dispose removes that handler. The
 * status text, status icon and status CSS class are derived from ViewModel.Status by three switch
 * properties, each with a fallback for statuses not listed.
 */
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Client.Web.Component.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.MyData;
using MudBlazor;
using System.ComponentModel;

namespace Client.Web.Component.Shared.Pages.Home.MyData.LocalData
{
    public class LocalDataApplication : ComponentBase, IDisposable
    {
        /// <summary>
        /// Supplies the localized texts that StatusDescription picks from for each download status.
        /// </summary>
        [Inject]
        private SingleTranslationResolver<IMyDataStrings> MyDataViewStrings { get; set; } = null!;
        /// <summary>
        /// Used only by ItemStyle, to choose a foreground colour that contrasts with the icon
        /// background.
        /// </summary>
        [Inject]
        private IColorHelper ColorHelper { get; set; } = null!;


/// <summary>
/// Sequence numbers are fixed per position in the tree. The spinner branch (29–32) and the icon
/// branch (33–35) use different numbers, so switching status replaces one frame with the other
/// instead of patching it.
/// </summary>
protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "globalSearchListItem");
            __builder.AddAttribute(2, "style", "padding: 8px;");
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "globalSearchListItemContainer");
            __builder.OpenElement(5, "div");
            // When the view model has no IconColor, ItemStyle is an empty string and the tile
            // keeps its stylesheet colours.
            __builder.AddAttribute(6, "style", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((string)ItemStyle));
            __builder.AddAttribute(7, "class", "myDataApplicationIcon");
            __builder.OpenComponent(8, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Type>(typeof(global::Client.Web.Component.Shared.Pages.IconComponent)));
            __builder.AddComponentParameter(9, "Icon", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((string)ViewModel.Icon));
            // The application icon is drawn at size 22. The status icon further down uses 24.
            __builder.AddComponentParameter(10, "Size", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>((int)22));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(11, "\r\n        ");
            __builder.OpenElement(12, "div");
            __builder.OpenElement(13, "div");
            __builder.OpenComponent(14, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Type>(typeof(global::MudBlazor.MudText)));
            __builder.AddComponentParameter(15, "Typo", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.body1));
            __builder.AddComponentParameter(16, "Class", (object)"applicationCardTitle textOverflowStyleOneRow myDataApplicationTitle");
            __builder.AddAttribute(17, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
            {
                __builder2.AddContent(18, ViewModel.Title);
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(19, "\r\n            ");
            __builder.OpenElement(20, "div");
            __builder.OpenComponent(21, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Type>(typeof(global::MudBlazor.MudText)));
            __builder.AddComponentParameter(22, "Typo", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.body2));
            __builder.AddComponentParameter(23, "Class", (object)"textOverflowStyleOneRow myDataApplicationDescription");
            __builder.AddAttribute(24, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
            {
                __builder2.AddContent(25, StatusDescription);
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(26, "\r\n    ");
            __builder.OpenElement(27, "div");
            // The class changes with status; for example, Corrupted yields
            // "localDataResourceStatusIcon localDataResourceStatusIconError".
            __builder.AddAttribute(28, "class", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((string)ApplicationStatusClass));
#nullable restore
            // While downloading, an indeterminate spinner takes the icon's place, so StatusIcon's
            // Downloading entry is not displayed by this row.
            if (ViewModel.Status == DownloadStatus.Downloading)
            {
                __builder.OpenComponent(29, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Type>(typeof(global::MudBlazor.MudProgressCircular)));
                __builder.AddComponentParameter(30, "Color", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Default));
                __builder.AddComponentParameter(31, "Indeterminate", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                __builder.AddComponentParameter(32, "Size", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(global::MudBlazor.Size.Small));
                __builder.CloseComponent();
            }
            else
            {
                __builder.OpenComponent(33, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Type>(typeof(global::Client.Web.Component.Shared.Pages.IconComponent)));
                __builder.AddComponentParameter(34, "Icon", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((string)StatusIcon));
                __builder.AddComponentParameter(35, "Size", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>((int)24));
                __builder.CloseComponent();
            }
#nullable disable
            __builder.CloseElement();
            __builder.CloseElement();
        }
#nullable enable

        /// <summary>
        /// Required, because OnInitialized and every render dereference it. The PropertyChanged
        /// subscription is made once, in OnInitialized, against the instance present at that
        /// moment.
        /// </summary>
        [Parameter]
        [EditorRequired] 
        public LocalDataApplicationItemViewModel ViewModel { get; set; } = null!;

        protected override void OnInitialized()
        {
            ViewModel.PropertyChanged += StateChanged;
            base.OnInitialized();
        }

        /// <summary>
        /// PropertyChanged may be raised off the renderer's context, so the rerender is dispatched
        /// through InvokeAsync. The returned task is not awaited.
        /// </summary>
        private void StateChanged(object? __, EventArgs ___)
        {
            InvokeAsync(StateHasChanged);
        }

        private string ItemStyle
        {
            get
            {
                // Null or empty colours give no inline style. Otherwise, for example, an IconColor
                // of "#1E88E5" gives "background-color: #1E88E5; color: " followed by whatever
                // GetContrastRgbColor returns for it.
                if (string.IsNullOrEmpty(ViewModel.IconColor))
                    return string.Empty;
                return $"background-color: {ViewModel.IconColor}; color: {ColorHelper.GetContrastRgbColor(ViewModel.IconColor)}";
            }
        }

        private string StatusDescription
        {
            // Any status outside the four listed falls back to the DownloadRequired text, the same
            // text as RequiresDownload.
            get => ViewModel.Status switch
            {
                DownloadStatus.Ready => MyDataViewStrings.Strings.ReadyToUse,
                DownloadStatus.RequiresDownload => MyDataViewStrings.Strings.DownloadRequired,
                DownloadStatus.Downloading => MyDataViewStrings.Strings.Downloading,
                DownloadStatus.Corrupted => MyDataViewStrings.Strings.UnresolvedErrors,
                _ => MyDataViewStrings.Strings.DownloadRequired
            };
        }

        private string StatusIcon
        {
            // Ready maps to an empty icon name. RequiresDownload, Downloading and unlisted
            // statuses share the data-warning icon, and Corrupted gets the warning-circle icon.
            get => ViewModel.Status switch
            {
                DownloadStatus.Ready => string.Empty,
                DownloadStatus.RequiresDownload => "phosphor_data_warning",
                DownloadStatus.Downloading => "phosphor_data_warning",
                DownloadStatus.Corrupted => "phosphor_warning_circle",
                _ => "phosphor_data_warning"
            };
        }

        private string ApplicationStatusClass
        {
            get
            {
               // The suffix chooses the colour modifier: Ready is Transparent, Corrupted is Error,
               // and every other status, including unlisted ones, is Warning.
               var statusClass = ViewModel.Status switch
               {
                   DownloadStatus.Ready => "Transparent",
                   DownloadStatus.RequiresDownload => "Warning",
                   DownloadStatus.Downloading => "Warning",
                   DownloadStatus.Corrupted => "Error",
                   _ => "Warning"
               };   
               // Emits the base class together with the modified class, so shared styling and the
               // status colour both apply.
               return $"localDataResourceStatusIcon localDataResourceStatusIcon{statusClass}";
            }
        }

        public void Dispose()
        {
            // Unsubscribing stops a view model that outlives this row from holding a reference to
            // it and from requesting renders after it is removed.
            ViewModel.PropertyChanged -= StateChanged;
        }
    }
}
