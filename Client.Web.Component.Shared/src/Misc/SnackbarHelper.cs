/*
 * Holds shared show and hide transition durations for snackbars, both 200.
 */
using MudBlazor;

namespace Client.Web.Component.Shared.Misc;

public static class SnackbarHelper
{
    public const int ShowTransitionDuration = 200;
    public const int HideTransitionDuration = 200;
}
