/*
 * Shows a grid header whose search field can be toggled, and passes search input to the bound
 * model's Filter through one wrapper built by ActionExtensions.Debounce and reused.
 */
using Microsoft.AspNetCore.Components;
using ElbeRix.Flow.Client.Presenter.Execution.Controls.Grid;
using Client.ViewModels.Controls.Grid;
using MudBlazor;

namespace Client.Web.Component.Shared.Pages.Execution.Controls.Grid
{
    public partial class DataGridHeader : ComponentBase
    {
        /* --------------------------- Parameters -----------------------------*/
        [Parameter][EditorRequired] public GridTableViewModel Model { get; set; } = null!;

        /* --------------------------- Variables -----------------------------*/
        private bool IsSearchVisible { get; set; }
        private Action? _debounce;
        public void ToggleSearchField()
        {
            IsSearchVisible = !IsSearchVisible;
            // Queues a re-render through the component's dispatcher so the field shows or hides;
            // the returned task is not awaited.
            InvokeAsync(StateHasChanged);
        }
        private void DebounceSearch()
        {
            // Built on the first call only, so every later call goes through the same wrapper
            // rather than a new one.
            _debounce ??= ActionExtensions.Debounce(() =>
            {
                Model?.Filter();
            }, 250);
            _debounce();
        }

        /* --------------------------- Inject variables -----------------------------*/
        [Inject] private IGridStrings GridStrings { get; set; } = null!;
    }
}
