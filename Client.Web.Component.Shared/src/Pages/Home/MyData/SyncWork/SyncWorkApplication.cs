/*
 * Renders one row of the sync work list from a SyncWorkApplicationItemViewModel: a status badge,
 * the title, a localized status line and an upload counter. The three private properties each
 * switch on the view model's Status to choose the badge class, the icon and the description, so
 * all three change together with the status. OnInitialized subscribes to the view model's
 * PropertyChanged, and Dispose removes the same handler. Between the two, any property change
 * re-renders the row. ViewModel has to be set before the first initialization, since the
 * subscription and every render read it directly.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.MyData;
using Client.ViewModels;

namespace Client.Web.Component.Shared.Pages.Home.MyData.SyncWork;

public class SyncWorkApplication : ComponentBase, IDisposable
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "syncWorkApplicationListItem");
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "syncWorkApplicationListItemContainer");
        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", ApplicationStatusClass);
        // While syncing, an indeterminate spinner takes the badge's place. Every other status,
        // including values no case names, shows the icon from StatusIcon.
        if (ViewModel.Status == SyncStatus.Syncing)
        {
            __builder.OpenComponent<MudProgressCircular>(6);
            __builder.AddComponentParameter(7, "Color", (object) global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Color>(global::MudBlazor.Color.Default));
            __builder.AddComponentParameter(8, "Indeterminate", (object) global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            __builder.AddComponentParameter(9, "Size", (object) global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Size>(global::MudBlazor.Size.Small));
            __builder.CloseComponent();
        }
        else
        {
            __builder.OpenComponent<IconComponent>(10);
            __builder.AddComponentParameter(11, "Icon", (object) global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(StatusIcon));
            __builder.AddComponentParameter(12, "Size", (object) global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(32));
            __builder.CloseComponent();
        }
        __builder.CloseElement();
        __builder.AddMarkupContent(13, "\r\n        ");
        __builder.OpenElement(14, "div");
        __builder.OpenElement(15, "div");
        __builder.OpenComponent<MudText>(16);
        __builder.AddComponentParameter(17, "Typo", (object) global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.body2));
        __builder.AddComponentParameter(18, "Class", (object) "applicationCardTitle textOverflowStyleOneRow myDataApplicationTitle");
        // The lambda reads Title when the fragment renders, not when it is built, so each
        // re-render shows the current value.
        __builder.AddAttribute(19, "ChildContent", new RenderFragment((RenderTreeBuilder __builder2) =>
        {
            __builder2.AddContent(20, ViewModel.Title);
        }));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(21, "\r\n            ");
        __builder.OpenElement(22, "div");
        __builder.OpenComponent<MudText>(23);
        __builder.AddComponentParameter(24, "Typo", (object) global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.caption));
        __builder.AddComponentParameter(25, "Class", (object) "textOverflowStyleOneRow myDataApplicationDescription");
        __builder.AddAttribute(26, "ChildContent", new RenderFragment((RenderTreeBuilder __builder2) =>
        {
            // Evaluated on every render. For example, Synced with a FormattedHoursAndMinutes of
            // "14:05" puts "14:05" into the Synced template's {0} placeholder.
            __builder2.AddContent(27, StatusDescription);
        }));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(28, "\r\n    ");
        __builder.OpenElement(29, "div");
        __builder.OpenElement(30, "div");
        __builder.OpenComponent<MudText>(31);
        __builder.AddComponentParameter(32, "Typo", (object) global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::MudBlazor.Typo>(global::MudBlazor.Typo.body2));
        __builder.AddComponentParameter(33, "Class", (object) "textOverflowStyleOneRow myDataApplicationCount");
        __builder.AddAttribute(34, "ChildContent", new RenderFragment((RenderTreeBuilder __builder2) =>
        {
            // The counter text comes ready-made from the view model and is not formatted here.
            __builder2.AddContent(35, ViewModel.UploadCounterStatusText);
        }));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }

    /// <summary>
    /// The subscription is made only once, in OnInitialized, against the instance present at that
    /// moment. Dispose detaches from whichever instance is set when it runs.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public SyncWorkApplicationItemViewModel? ViewModel { get; set; }

    /// <summary>
    /// Injected resolver whose Strings supply the per-status format templates that
    /// StatusDescription fills in.
    /// </summary>
    [Inject] private SingleTranslationResolver<IMyDataStrings>? MyDataViewStrings { get; set; }

    protected override void OnInitialized()
    {
        this.ViewModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.StateChanged);
        base.OnInitialized();
    }

    /// <summary>
    /// InvokeAsync runs StateHasChanged on the component's dispatcher, so the event may fire from
    /// any thread. The sender and arguments are ignored because any change triggers a full
    /// re-render, and the returned task is not awaited.
    /// </summary>
    private void StateChanged(object b, EventArgs __) => this.InvokeAsync(new System.Action(this.StateHasChanged));

    private string StatusDescription
    {
        get
        {
            switch (this.ViewModel.Status)
            {
                case SyncStatus.NotSynced:
                    // Each status picks its own template and passes FormattedHoursAndMinutes as
                    // argument {0}.
                    return string.Format(this.MyDataViewStrings.Strings.Pending, (object) this.ViewModel.FormattedHoursAndMinutes);
                case SyncStatus.Syncing:
                    return string.Format(this.MyDataViewStrings.Strings.Syncing, (object) this.ViewModel.FormattedHoursAndMinutes);
                case SyncStatus.Synced:
                    return string.Format(this.MyDataViewStrings.Strings.Synced, (object) this.ViewModel.FormattedHoursAndMinutes);
                case SyncStatus.PartiallySynced:
                    return string.Format(this.MyDataViewStrings.Strings.PartiallySynced, (object) this.ViewModel.FormattedHoursAndMinutes);
                case SyncStatus.Errored:
                    return string.Format(this.MyDataViewStrings.Strings.Errored, (object) this.ViewModel.FormattedHoursAndMinutes);
                default:
                    // A status without a case shows the bare time text, with no template around
                    // it.
                    return this.ViewModel.FormattedHoursAndMinutes;
            }
        }
    }

    /// <summary>
    /// Icon names passed to IconComponent. During rendering the Syncing case is never reached,
    /// because that status takes the spinner branch. Unknown statuses fall back to the same clock
    /// icon.
    /// </summary>
    private string StatusIcon
    {
        get
        {
            switch (this.ViewModel.Status)
            {
                case SyncStatus.Syncing:
                    return "phosphor_clock_circle";
                case SyncStatus.Synced:
                    return "phosphor_check_circle";
                case SyncStatus.PartiallySynced:
                    return "phosphor_x_circle";
                case SyncStatus.Errored:
                    return "phosphor_warning_circle";
                default:
                    return "phosphor_clock_circle";
            }
        }
    }

    /// <summary>
    /// NotSynced, Syncing and unknown values all map to Pending, so they share one badge style.
    /// </summary>
    private string ApplicationStatusClass
    {
        get
        {
            string str;
            switch (this.ViewModel.Status)
            {
                case SyncStatus.NotSynced:
                    str = "Pending";
                    break;
                case SyncStatus.Syncing:
                    str = "Pending";
                    break;
                case SyncStatus.PartiallySynced:
                    str = "Warning";
                    break;
                case SyncStatus.Synced:
                    str = "Done";
                    break;
                case SyncStatus.Errored:
                    str = "Error";
                    break;
                default:
                    str = "Pending";
                    break;
            }
            // Produces two classes, so styles can target the base and the variant separately. For
            // example, Errored gives "syncWorkItemStatus syncWorkItemStatusError".
            return "syncWorkItemStatus syncWorkItemStatus" + str;
        }
    }

    /// <summary>
    /// Delegates compare equal by target and method, so removing a freshly created delegate
    /// detaches the handler added in OnInitialized.
    /// </summary>
    public void Dispose() => this.ViewModel.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.StateChanged);
}
