/*
 * Takes focus by first scrolling to the control and then focusing it, passing an empty string to
 * both base helpers.
 */
using Client.ViewModels.Controls;
using MudBlazor;

namespace Client.Web.Component.Shared.Pages.Execution.Controls
{
    public partial class CheckBoxControl : BaseControl<CheckBoxViewModel>
    {
        protected override async ValueTask TakeFocus()
        {
            await ScrollToControlAsync(string.Empty);
            await FocusControlAsync(string.Empty);
        }
    }
}
