/*
 * Renders a clickable MudButton that holds a card with an OrganizationLogoView, the title and an
 * optional description. Logo, loading state and force-image subscriber go straight to the logo
 * view, along with a short name that OnParametersSet takes from the title's first character. The
 * card's CSS classes depend on Type.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Org;
using ElbeRix.Flow.Client.Presenter.Shared;

namespace Client.Web.Component.Shared.Components;

public class OrganizationSelectionCard : ComponentBase
{
    [Parameter, EditorRequired]
    public string Title { get; set; }

    [Parameter]
    public bool IsLoading { get; set; } = false;
    
    [Parameter]
    public string? Description { get; set; }
    
    [Parameter]
    public OrganizationLogoSource? Logo { get; set; }
    
    [Parameter]
    public string? Type { get; set; }
    
    [Parameter]
    public EventCallback OnClick { get; set; }
    
    [Parameter]
    public ISubscriber? OnForceImage { get; set; }
    
    /// <summary>
    /// Recomputed on every parameter set so it follows Title changes.
    /// </summary>
    private string _orgShortName = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "Class", "selectionCard");
        builder.AddComponentParameter(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
        // Card content is built through nested ChildContent fragments, each with its own sequence
        // numbers continuing from the outer builder.
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(cardBuilder =>
        {
            cardBuilder.OpenComponent<MudCard>(4);
            cardBuilder.AddComponentParameter(5, "Class", GetCardClass());
            cardBuilder.AddComponentParameter(6, "Elevation", 1);
            cardBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(logoBuilder =>
            {
                logoBuilder.OpenComponent<OrganizationLogoView>(8);
                // Logo may be null; the logo view then reports no image available.
                logoBuilder.AddComponentParameter(9, "Image", Logo);
                logoBuilder.AddComponentParameter(10, "OnForceImage", OnForceImage);
                logoBuilder.AddComponentParameter(11, "IsLoading", IsLoading);
                logoBuilder.AddComponentParameter(12, "OrganizationShortName", _orgShortName);
                logoBuilder.CloseComponent();
            }));
            cardBuilder.CloseComponent();
            cardBuilder.AddMarkupContent(13, "\r\n    ");
            cardBuilder.OpenComponent<MudText>(14);
            cardBuilder.AddComponentParameter(15, "Class", "selectionCardOrganizationTitle");
            cardBuilder.AddComponentParameter(16, "Typo", Typo.subtitle2);
            cardBuilder.AddAttribute(17, "ChildContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(18, Title);
            }));
            cardBuilder.CloseComponent();
            // The description block is left out entirely when Description is null or empty.
            if (!string.IsNullOrEmpty(Description))
            {
                cardBuilder.OpenComponent<MudText>(19);
                cardBuilder.AddComponentParameter(20, "Typo", Typo.button);
                cardBuilder.AddComponentParameter(21, "Class", "selectionCardDescription");
                cardBuilder.AddAttribute(22, "ChildContent", (RenderFragment)(descriptionBuilder =>
                {
                    descriptionBuilder.AddContent(23, Description);
                }));
                cardBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        
        // Uses Title's first character upper-cased, e.g. "acme" gives "A"; an empty Title gives a
        // one-character string holding '\0', not an empty string.
        _orgShortName = Title.FirstOrDefault().ToString().ToUpper();
    }

    private string GetCardClass()
    {
        if (!string.IsNullOrEmpty(Type))
        {
            // Adds a class built from Type, e.g. Type "prod" gives "prodEnvironmentCard" between
            // the shared paper and border classes.
            return $"selectionCardPaper {Type}EnvironmentCard border-novacura";
        }
        return "selectionCardPaper border-novacura";
    }
}
