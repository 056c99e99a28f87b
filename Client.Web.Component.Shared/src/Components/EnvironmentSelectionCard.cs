/*
 * Renders a clickable card for choosing an environment. A MudButton wraps a MudCard that shows the
 * title centred and a short environment label pinned to its bottom edge, with an optional caption
 * below the card. The Type parameter drives the CSS class names and the label, and OnClick is
 * raised when the button is clicked.
 */
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Client.Web.Component.Shared.Components;

public class EnvironmentSelectionCard : ComponentBase
{
    [Parameter, EditorRequired]
    public string Title { get; set; } = null!;

    [Parameter]
    public string? Description { get; set; }

    [Parameter]
    public string? Type { get; set; }

    [Parameter]
    public EventCallback OnClick { get; set; }

    private string GetCardClass()
    {
        if (!string.IsNullOrEmpty(Type))
        {
            // Type is spliced into a class name, so "dev" gives "selectionCardPaper
            // devEnvironmentCard border-elberix"; without a Type only the base classes apply.
            return $"selectionCardPaper {Type}EnvironmentCard border-elberix";
        }
        return $"selectionCardPaper border-elberix";
    }

    private string GetEnvironmentInitial(string environmentType)
    {
        // Only the exact lowercase values dev, test and prod produce a label. Any other value,
        // including null, matches the discard and yields an empty string.
        return environmentType switch
        {
            "dev" => "DEV",
            "test" => "TEST",
            "prod" => "PROD",
            _ => string.Empty
        };
    }

    private string GetCardTextStyle(string environmentType)
    {
        // The value is inserted as given: "prod" gives "prodEnvironmentCardText
        // selectionCardTitle", and a null Type leaves "EnvironmentCardText selectionCardTitle".
        return $"{environmentType}EnvironmentCardText selectionCardTitle";
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<MudButton>(0);
        __builder.AddComponentParameter(1, "Class", "selectionCard");
        // OnClick is rewrapped as a mouse-event callback with this component as receiver, so the
        // card re-renders after the handler runs.
        __builder.AddComponentParameter(2, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OnClick));
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenComponent<MudCard>(4);
            __builder2.AddComponentParameter(5, "Class", GetCardClass());
            // Relative positioning lets the absolutely positioned label div below anchor to the
            // card's bottom edge.
            __builder2.AddComponentParameter(6, "Style", "position: relative;");
            __builder2.AddComponentParameter(7, "Elevation", 1);
            __builder2.AddAttribute(8, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenElement(9, "div");
                __builder3.AddAttribute(10, "style", "display: flex; justify-content: center;");

                __builder3.OpenElement(11, "div");
                __builder3.OpenComponent<MudText>(12);
                __builder3.AddComponentParameter(13, "Typo", Typo.subtitle1);
                __builder3.AddComponentParameter(14, "Class", GetCardTextStyle(Type));
                __builder3.AddAttribute(15, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    __builder4.AddContent(16, Title);
                }));
                __builder3.CloseComponent();
                __builder3.CloseElement();

                // This whitespace markup keeps spacing between the two inner divs.
                __builder3.AddMarkupContent(17, "\r\n            ");

                __builder3.OpenElement(18, "div");
                __builder3.AddAttribute(19, "style", "position: absolute; bottom: 2px;");
                __builder3.OpenComponent<MudText>(20);
                __builder3.AddComponentParameter(21, "Class", "selectionCardType");
                __builder3.AddComponentParameter(22, "Typo", Typo.subtitle2);
                __builder3.AddAttribute(23, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    __builder4.AddContent(24, GetEnvironmentInitial(Type));
                }));
                __builder3.CloseComponent();
                __builder3.CloseElement();

                __builder3.CloseElement();
            }));
            __builder2.CloseComponent();

            // The description sits outside the MudCard but inside the button, and is skipped when
            // it is null or empty.
            if (!string.IsNullOrEmpty(Description))
            {
                __builder2.OpenComponent<MudText>(25);
                __builder2.AddComponentParameter(26, "Typo", Typo.caption);
                __builder2.AddComponentParameter(27, "Class", "selectionCardDescription");
                __builder2.AddAttribute(28, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.AddContent(29, Description);
                }));
                __builder2.CloseComponent();
            }
        }));
        __builder.CloseComponent();
    }
}
