/*
 * Shows a body-text line with a localized "unsupported control" label, a colon and the control's
 * name in bold. The label comes from the injected view injector's unsupported strings.
 */
using Client.ViewModels.Controls;
using Microsoft.AspNetCore.Components;
using Client.Web.Component.Shared.Composition;

namespace Client.Web.Component.Shared.Pages.Execution.Controls;

public class UnsupportedControl : ComponentBase
{
        [Parameter]
        [EditorRequired]
        public string ControlName { get; set; }

        [Inject]
        private IViewInjector Injector { get; set; }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<MudBlazor.MudText>(0);
            __builder.AddComponentParameter(1, "Typo", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<MudBlazor.Typo>(MudBlazor.Typo.body1));
            __builder.AddAttribute(2, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                // The strings object is requested from the injector on every render rather than
                // kept in a field.
                __builder2.AddContent(3, Injector.CreateUnsupportedStrings().UnsupportedControl);
                __builder2.AddContent(4, ": ");
                __builder2.OpenElement(5, "b");
                // A null ControlName renders an empty bold element.
                __builder2.AddContent(6, ControlName);
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
        }
    }
