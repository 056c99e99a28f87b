/*
 * Shows short toast messages through MudBlazor's ISnackbar, using custom content built as a
 * RenderFragment. The content is an icon and a text line, and both the icon and its container
 * style depend on whether the message is an error.
 */
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Shared;
using Microsoft.AspNetCore.Components;
using Client.Web.Component.Shared.Pages;

namespace Client.Web.Component.Shared;

public class ToastViewer(ISnackbar snackbar) : IToastViewer
{
    /// <summary>
    /// Builds nested divs: an outer container holding an icon container with an IconComponent, then
    /// a text container with the message. The sequence numbers 0 to 12 are fixed constants, as
    /// Blazor's diffing expects.
    /// </summary>
    private static RenderFragment BuildCustomToast(string text, bool isError) => builder =>
    {
        var icon = isError ? "phosphor_warning_circle_filled" : "phosphor_check_circle_filled";
        var containerClass = isError ? "toastIconContainerError" : "toastIconContainerSuccess";

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "toastContentContainer");
        
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", containerClass);

        builder.OpenComponent<IconComponent>(4);
        builder.AddAttribute(5, "Icon", icon);
        builder.AddAttribute(6, "Size", 24);
        builder.AddAttribute(7, "IconColor", "currentColor");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "toastTextContainer");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "toastMessage");
        builder.AddContent(12, text);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    };
    
    public void ShowToastMessage(string title, string? text, bool isLongDuration, bool isError)
    {
        // A null text shows nothing at all, while an empty string still shows an empty toast.
        if (text == null) return;
        
        // This is set on the shared snackbar configuration on every call, so it affects every
        // toast shown through this snackbar, not just this one.
        snackbar.Configuration.PositionClass = "mud-snackbar-location-bottom-center";
        
        snackbar.Add(
            BuildCustomToast(text, isError),
            Severity.Normal,
            config => {
                config.HideTransitionDuration = 200;
                config.ShowTransitionDuration = 200;
                // A long toast stays visible for 4000 ms and a short one for 2000 ms, plus the 200
                // ms fade in and 200 ms fade out.
                config.VisibleStateDuration = isLongDuration ? 4000 : 2000;
                config.HideIcon = true;
                config.ShowCloseIcon = false;
            }
        );
    }
}
