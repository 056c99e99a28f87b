/*
 * Renders one sync work item as a MudBlazor timeline entry. The entry has a dot showing a spinner
 * or status icon, a title, a status line, and, for errored or skipping items, an error block with
 * a long-message toggle, expandable details and a copy button. SetParametersAsync runs before each
 * render that follows new parameters. It caches the status description and, for an errored item
 * with no menu view model, calls OpenContextualMenu on the item view model. The menu itself is
 * rendered only once a menu value arrives as a parameter. The only state kept across renders is
 * the cached description and the expand flag that the toggle spans flip.
 */
using Client.Core;
using Client.ViewModels;
using Client.Web.Component.Shared.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.MyData;
using ElbeRix.Flow.Client.Presenter.MyData.Contextual.SyncWork;
using ElbeRix.Framework.Util;

namespace Client.Web.Component.Shared.Pages.Home.MyData.SyncWork;

public class SyncWorkItem : ComponentBase
{
    /// <summary>
    /// Appended after the first 100 characters when a long error message is collapsed.
    /// </summary>
    private const string Ellipsis = "...";

    [Parameter]
    [EditorRequired]
    public SyncWorkItemViewModel SyncWorkItemViewModel { get; set; } = null!;

    [Parameter]
    [EditorRequired]
    public IMaybe<SyncWorkItemContextualMenuViewModel> SyncWorkItemContextualMenuViewModel { get; set; } =
        new None<SyncWorkItemContextualMenuViewModel>();

    [Inject]
    private ISnackbar Snackbar { get; set; } = null!;

    [Inject]
    private SingleTranslationResolver<ISyncWorkContextualMenuStrings> SyncWorkContextualMenuStrings { get; set; } =
        null!;

    [Inject]
    private SingleTranslationResolver<IMyDataStrings> MyDataViewStrings { get; set; } = null!;

    [Inject]
    private ClipboardScriptHelper Clipboard { get; set; } = null!;

    /// <summary>
    /// Filled in SetParametersAsync from the status and read by the status text fragment, so it
    /// always matches the latest parameters.
    /// </summary>
    private string _syncWorkItemStatusDescription = string.Empty;
    /// <summary>
    /// Shared by both toggle spans; it is not reset when parameters change, so an expanded message
    /// stays expanded across updates.
    /// </summary>
    private bool _showFullDescription;

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer can diff consistently; keep each one
    /// constant and unique within its builder when editing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTimelineItem>(0);
        builder.AddComponentParameter(1, "Variant", Variant.Outlined);
        builder.AddComponentParameter(2, "Class", "syncWorkItemTimelineItem");
        builder.AddComponentParameter(3, "Elevation", 0);
        builder.AddAttribute(4, "ItemDot", (RenderFragment)BuildItemDot);
        builder.AddAttribute(15, "ItemContent", (RenderFragment)BuildItemContent);
        builder.CloseComponent();
    }

    private void BuildItemDot(RenderTreeBuilder builder)
    {
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", GetSyncWorkItemIconClass(SyncWorkItemViewModel.Status));
        // Syncing shows an indeterminate spinner in place of an icon, so GetSyncWorkItemStatusIcon
        // is never asked for the Syncing case here.
        if (SyncWorkItemViewModel.Status == SyncStatus.Syncing)
        {
            builder.OpenComponent<MudProgressCircular>(7);
            builder.AddComponentParameter(8, "Color", Color.Default);
            builder.AddComponentParameter(9, "Indeterminate", true);
            builder.AddComponentParameter(10, "Size", Size.Small);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<IconComponent>(11);
            builder.AddComponentParameter(12, "Icon", GetSyncWorkItemStatusIcon(SyncWorkItemViewModel.Status));
            builder.AddComponentParameter(13, "Size", 24);
            builder.AddComponentParameter(14, "IconColor", "currentColor");
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    private void BuildItemContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(16);
        builder.AddComponentParameter(17, "Elevation", 0);
        builder.AddAttribute(18, "ChildContent", (RenderFragment)BuildPaperContent);
        builder.CloseComponent();
    }

    private void BuildPaperContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(19);
        builder.AddComponentParameter(20, "Typo", Typo.body2);
        builder.AddComponentParameter(21, "Class", GetSyncWorkItemTitleClass(SyncWorkItemViewModel.Status));
        builder.AddAttribute(22, "ChildContent",
            (RenderFragment)(title => title.AddContent(23, SyncWorkItemViewModel.Title)));
        builder.CloseComponent();
        // Literal whitespace between the title and status texts, kept from the markup so spacing
        // matches.
        builder.AddMarkupContent(24, "\r\n            ");
        builder.OpenComponent<MudText>(25);
        builder.AddComponentParameter(26, "Typo", Typo.body2);
        builder.AddComponentParameter(27, "Class", GetSyncWorkItemStatusClass(SyncWorkItemViewModel.Status));
        builder.AddAttribute(28, "ChildContent",
            (RenderFragment)(status => status.AddContent(29, _syncWorkItemStatusDescription)));
        builder.CloseComponent();

        // The error block needs both a status of Errored or Skipping and an error message; if the
        // message is None, no error block is rendered even for an errored item.
        if (SyncWorkItemViewModel.Status is SyncStatus.Errored or SyncStatus.Skipping &&
            SyncWorkItemViewModel.ErrorMessage.TryGetValue(out var errorMessage))
        {
            BuildErrorContent(builder, errorMessage);
        }

        // The menu appears only for Errored; SetKey on the menu view model makes a different
        // instance replace the child component rather than reuse it.
        if (SyncWorkItemViewModel.Status == SyncStatus.Errored &&
            SyncWorkItemContextualMenuViewModel.TryGetValue(out var contextualMenuViewModel))
        {
            builder.OpenComponent<SyncWorkItemContextualMenu>(67);
            builder.AddComponentParameter(68, "ViewModel", contextualMenuViewModel);
            builder.AddComponentParameter(69, "Status", SyncWorkItemViewModel.Status);
            builder.SetKey(contextualMenuViewModel);
            builder.CloseComponent();
        }
    }

    private void BuildErrorContent(RenderTreeBuilder builder, string errorMessage)
    {
        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "myDataSyncWorkErrorContainer");
        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "myDataSyncWorkErrorMessage");

        // The title div is skipped for a null or empty ErrorTitle, leaving only the message.
        if (!string.IsNullOrEmpty(SyncWorkItemViewModel.ErrorTitle))
        {
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "myDataSyncWorkErrorTitle");
            builder.AddContent(36, SyncWorkItemViewModel.ErrorTitle);
            builder.CloseElement();
        }

        // Example: a 150-character message shows the first 100 characters, the ellipsis and
        // ShowMore; after a click it shows all 150 and ShowLess. A message of exactly 100
        // characters shows in full with no toggle.
        if (_showFullDescription || errorMessage.Length <= 100)
        {
            builder.AddContent(37, errorMessage);
            if (errorMessage.Length > 100)
            {
                builder.OpenElement(38, "span");
                builder.AddAttribute(39, "class", "myDataSyncWorkErrorMessageToggle cursor-pointer");
                builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleDescription));
                builder.AddContent(41, MyDataViewStrings.Strings.ShowLess);
                builder.CloseElement();
            }
        }
        else
        {
            builder.AddContent(42, errorMessage.Substring(0, 100));
            builder.AddContent(43, Ellipsis);
            builder.OpenElement(44, "span");
            builder.AddAttribute(45, "class", "myDataSyncWorkErrorMessageToggle cursor-pointer");
            builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleDescription));
            builder.AddContent(47, MyDataViewStrings.Strings.ShowMore);
            builder.CloseElement();
        }

        // Whitespace-only details are skipped; otherwise they go in a native details element that
        // starts collapsed under a localized summary.
        if (!string.IsNullOrWhiteSpace(SyncWorkItemViewModel.ErrorDetails))
        {
            builder.OpenElement(48, "details");
            builder.AddAttribute(49, "class", "messageDialogDetailsText");
            builder.OpenElement(50, "summary");
            builder.AddContent(51, SyncWorkContextualMenuStrings.Strings.Details);
            builder.CloseElement();
            builder.AddMarkupContent(52, "\r\n                                ");
            builder.AddContent(53, SyncWorkItemViewModel.ErrorDetails);
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.AddMarkupContent(54, "\r\n                    ");
        // The tooltip sits after the message div closes but inside the outer container, so the
        // copy button lies beside the message.
        builder.OpenComponent<MudTooltip>(55);
        builder.AddComponentParameter(56, "Text", SyncWorkContextualMenuStrings.Strings.CopyToClipboardShort);
        builder.AddComponentParameter(57, "Placement", Placement.Right);
        builder.AddAttribute(58, "ChildContent", (RenderFragment)BuildCopyButton);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildCopyButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(59);
        builder.AddComponentParameter(60, "Class", "myDataSyncWorkCopyButton");
        builder.AddComponentParameter(61, "Color", Color.Primary);
        // Creating the callback with this as receiver makes the click rerender this component
        // after CopyToClipboard completes.
        builder.AddComponentParameter(62, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CopyToClipboard));
        builder.AddAttribute(63, "ChildContent", (RenderFragment)(icon =>
        {
            icon.OpenComponent<IconComponent>(64);
            icon.AddComponentParameter(65, "Icon", "phosphor_copy");
            icon.AddComponentParameter(66, "Size", 20);
            icon.CloseComponent();
        }));
        builder.CloseComponent();
    }

    public override async Task SetParametersAsync(ParameterView parameters)
    {
        // Base call assigns the parameters first, so the status read below is the new one.
        await base.SetParametersAsync(parameters);
        SetSyncWorkItemStatusDescription(SyncWorkItemViewModel.Status);

        if (SyncWorkItemViewModel.Status == SyncStatus.Errored &&
            SyncWorkItemContextualMenuViewModel.IsNone())
        {
            SyncWorkItemViewModel.OpenContextualMenu();
        }
    }

    private static string GetSyncWorkItemTitleClass(SyncStatus status)
    {
        // The error class is added only for Errored; other statuses leave just the overflow and
        // title classes.
        return "textOverflowStyleOneRow syncWorkItemTitle " +
               (status == SyncStatus.Errored ? "syncWorkItemStatusError" : string.Empty);
    }

    private static string GetSyncWorkItemStatusClass(SyncStatus status)
    {
        return "textOverflowStyleOneRow " +
               (status == SyncStatus.Errored ? "syncWorkItemStatusError" : string.Empty);
    }

    private void SetSyncWorkItemStatusDescription(SyncStatus status)
    {
        // Errored maps to the Error text and both Skipped and Skipping map to Skipped. Every other
        // status gets an empty string, so its status line renders blank.
        _syncWorkItemStatusDescription = status switch
        {
            SyncStatus.Errored => MyDataViewStrings.Strings.Error,
            SyncStatus.Skipped or SyncStatus.Skipping => MyDataViewStrings.Strings.Skipped,
            _ => string.Empty
        };
    }

    private static string GetSyncWorkItemStatusIcon(SyncStatus status)
    {
        // Any status not listed, such as a pending one, falls to the clock icon.
        return status switch
        {
            SyncStatus.Synced => "phosphor_check_circle_filled",
            SyncStatus.Errored => "phosphor_warning_circle_filled",
            SyncStatus.Skipped or SyncStatus.Skipping => "phosphor_x_circle_filled",
            _ => "phosphor_clock_circle_filled"
        };
    }

    /// <summary>
    /// Skipping gets the error colour class while Skipped falls to the pending class; only Synced
    /// gets the done class.
    /// </summary>
    private static string GetSyncWorkItemIconClass(SyncStatus status)
    {
        var builder = new MudBlazor.Utilities.CssBuilder();
        builder.AddClass("syncWorkApplicationIcon");
        builder.AddClass(status switch
        {
            SyncStatus.Synced => "syncWorkItemStatusDone",
            SyncStatus.Errored or SyncStatus.Skipping => "syncWorkItemStatusError",
            _ => "syncWorkItemStatusPending"
        });

        return builder.Build();
    }

    /// <summary>
    /// Returns a fragment that captures the message; its sequence numbers start at 0 because it is
    /// rendered by its own builder inside the snackbar.
    /// </summary>
    private static RenderFragment BuildCustomToast(string message) =>
        builder =>
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "toastContentContainer");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "toastMessage");
            builder.AddContent(4, message);
            builder.CloseElement();

            builder.CloseElement();
        };

    private async Task CopyToClipboard()
    {
        // Copies only when an error message exists. What goes to the clipboard is
        // ErrorClipboardText, not the message shown.
        if (SyncWorkItemViewModel.ErrorMessage.TryGetValue(out var errorMessage))
        {
            await Clipboard.CopyToClipboard(SyncWorkItemViewModel.ErrorClipboardText);
            // Sets the position on the injected service's configuration before adding, so this
            // toast appears bottom centre.
            Snackbar.Configuration.PositionClass = "mud-snackbar-location-bottom-center";
            Snackbar.Add(
                BuildCustomToast(SyncWorkContextualMenuStrings.Strings.CopyToClipboardMessage),
                Severity.Success, config =>
                {
                    config.ShowCloseIcon = false;
                    // The toast stays visible for 1000 ms, with 200 ms show and hide transitions
                    // and no close icon.
                    config.VisibleStateDuration = 1000;
                    config.HideTransitionDuration = 200;
                    config.ShowTransitionDuration = 200;
                    config.SnackbarVariant = Variant.Filled;
                    config.DuplicatesBehavior = SnackbarDuplicatesBehavior.GlobalDefault;
                });
        }
    }

    private void ToggleDescription()
    {
        // Called through an EventCallback bound to this component, so the flip triggers a rerender
        // that switches between the truncated and full message.
        _showFullDescription = !_showFullDescription;
    }
}
