/*
 * Renders a card as a MudButton that wraps a MudItem and MudCard showing an icon, a title and a
 * count of applications. Mouse clicks on the inner item and Enter key releases on the button both
 * call the same OnClick action. After each render the card compares its own id with the id
 * returned by the injected focus state and, on a match, moves keyboard focus to the captured
 * button once. The _hasFocused flag holds that one-time focus across re-renders until the card
 * stops being the focused one.
 */
using Client.Web.Component.Shared.Misc;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using ElbeRix.Flow.Client.Presenter.Execution;
using ElbeRix.Flow.Client.Presenter.Home;

namespace Client.Web.Component.Shared.Pages.Home.Components;

public class ApplicationPackageCard : ComponentBase
{
    [Inject]
    private IHomeViewCardFocusState CardFocusState { get; set; }

    [Inject] 
    private SingleTranslationResolver<IHomeViewStrings> HomeViewStrings { get; set; }
    
    [Parameter]
    public string Icon { get; set; } = string.Empty;

    [Parameter]
    public string Color { get; set; } = string.Empty;

    [Parameter]
    public string Title { get; set; } = string.Empty;

    [Parameter]
    public Action OnClick { get; set; }

    [Parameter]
    public int NumberOfApps { get; set; }

    [Parameter]
    public bool ShouldFocus { get; set; }

    [Parameter]
    public int ApplicationPackageCardId { get; set; }

    /// <summary>
    /// Read fresh on every access, so each render compares against the focus state's current card
    /// id.
    /// </summary>
    private int FocusedElement => CardFocusState.GetFocusedCardId();
    
    /// <summary>
    /// Set by the reference capture in BuildRenderTree, and null until that capture has run.
    /// </summary>
    private MudButton? _applicationPackageCard;

    /// <summary>
    /// Stops the card from grabbing focus again on every re-render while it stays the focused card.
    /// </summary>
    private bool _hasFocused;
    
    /// <summary>
    /// Picks a word form by count: 2 to 4 give Applications, 5 and above give ApplicationsOver5,
    /// and everything else, including 0, 1 and negatives, gives Application. For example, 3 yields
    /// "3 " followed by the Applications string.
    /// </summary>
    private string GetStringForApplications(int amount)
    {
        var typeString = amount < 5 && amount > 1 
            ? HomeViewStrings.Strings.Applications 
            : amount >= 5 
                ? HomeViewStrings.Strings.ApplicationsOver5 
                : HomeViewStrings.Strings.Application;
        
        return $"{amount} {typeString}";
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // When this card is not the focused one, the flag is cleared so that it can take focus
        // again the next time its id becomes focused.
        if (ApplicationPackageCardId == FocusedElement && _applicationPackageCard is not null)
        {
            await FocusApplicationPackage();
        }
        else
        {
            _hasFocused = false;
        }
        
        await base.OnAfterRenderAsync(firstRender);
    }

    private async Task FocusApplicationPackage()
    {
        // Sets the flag before awaiting so that a render that happens during the JS focus call
        // cannot start a second focus.
        if (!_hasFocused && _applicationPackageCard is not null)
        {
            _hasFocused = true;
            await _applicationPackageCard.FocusAsync();
        }
    }
    
    private void HandleKeyUp(KeyboardEventArgs obj)
    {
        // Ignores auto-repeated key events, so holding Enter fires OnClick once rather than once
        // per repeat.
        if (obj.Repeat) return;
            
        if (obj.Key == "Enter")
        {
            OnClick?.Invoke();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The sequence numbers are fixed literals that Blazor uses to diff frames between renders,
        // so each must stay constant and unique within this builder.
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "id", ApplicationPackageCardId);
        builder.AddComponentParameter(2, "Class", "applicationPackageCardItem");
        builder.AddComponentParameter(3, "DropShadow", false);
        builder.AddComponentParameter(4, "Ripple", false);
        // Enter is handled on the button's key-up event, while mouse clicks are wired separately
        // on the inner MudItem; both paths end in OnClick.
        builder.AddComponentParameter(5, "onkeyup", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleKeyUp));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(buttonContent =>
        {
            buttonContent.OpenElement(7, "div");
            buttonContent.AddAttribute(8, "class", "applicationPackageCardItemContainer");
            buttonContent.OpenComponent<MudItem>(9);
            buttonContent.AddComponentParameter(10, "Class", "applicationPackageCardItem");
            buttonContent.AddComponentParameter(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClick));
            buttonContent.AddAttribute(12, "ChildContent", (RenderFragment)(itemContent =>
            {
                itemContent.OpenComponent<MudCard>(13);
                itemContent.AddComponentParameter(14, "Elevation", 0);
                itemContent.AddComponentParameter(15, "Square", false);
                itemContent.AddComponentParameter(16, "Class", "applicationPackageCardItemImage");
                itemContent.AddAttribute(17, "ChildContent", (RenderFragment)(cardContent =>
                {
                    cardContent.OpenElement(18, "div");
                    cardContent.AddAttribute(19, "class", "applicationPackageIconContainer");
                    cardContent.OpenElement(20, "div");
                    // Color is concatenated directly into the inline style, so an empty Color
                    // produces "color: ;" and the browser falls back to the inherited color.
                    cardContent.AddAttribute(21, "style", "height: 48px; width: 48px; display:flex; color: " + Color + ";");
                    cardContent.OpenComponent<IconComponent>(22);
                    cardContent.AddComponentParameter(23, "Icon", Icon);
                    cardContent.AddComponentParameter(24, "Size", 48);
                    cardContent.CloseComponent();
                    cardContent.CloseElement();
                    cardContent.CloseElement();
                    cardContent.AddMarkupContent(25, "\r\n                ");
                    cardContent.OpenElement(26, "div");
                    cardContent.AddAttribute(27, "style", "padding: 4px 12px 4px 12px;");
                    cardContent.OpenComponent<MudText>(28);
                    cardContent.AddComponentParameter(29, "Typo", Typo.body2);
                    cardContent.AddComponentParameter(30, "Class", "applicationPackageCardTitle textOverflowStyleOneRow");
                    cardContent.AddAttribute(31, "ChildContent", (RenderFragment)(titleContent =>
                    {
                        titleContent.AddContent(32, Title);
                    }));
                    cardContent.CloseComponent();
                    cardContent.AddMarkupContent(33, "\r\n                    ");
                    cardContent.OpenComponent<MudText>(34);
                    cardContent.AddComponentParameter(35, "Typo", Typo.button);
                    cardContent.AddComponentParameter(36, "Class", "applicationPackageNumberOfAppsStyle textOverflowStyleOneRow");
                    cardContent.AddAttribute(37, "ChildContent", (RenderFragment)(countContent =>
                    {
                        // The count text is recomputed on every render from NumberOfApps through
                        // GetStringForApplications.
                        countContent.AddContent(38, GetStringForApplications(NumberOfApps));
                    }));
                    cardContent.CloseComponent();
                    cardContent.CloseElement();
                }));
                itemContent.CloseComponent();
            }));
            buttonContent.CloseComponent();
            buttonContent.CloseElement();
        }));
        // Captures the rendered MudButton so that OnAfterRenderAsync can call FocusAsync on it.
        // The capture is added after the component's attributes and child content, just before it
        // is closed.
        builder.AddComponentReferenceCapture(39, value => _applicationPackageCard = (MudButton)value);
        builder.CloseComponent();
    }
}
