/*
 * Renders one table row as a tr element carrying the mud-table-row class plus any Class value, the
 * Style, any extra user attributes and the child content. The user attributes are added after
 * class and style, so an entry with the same name replaces the computed value.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor.Utilities;

namespace Client.Web.Component.Shared.Components.CustomDataGrid
{
    public class Row : CustomMudComponentBase
    {

        [Parameter]
        public RenderFragment ChildContent { get; set; } = default!;

        protected string Classname =>
        new CssBuilder("mud-table-row")
          .AddClass(Class)
        .Build();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "tr");
            builder.AddAttribute(1, "class", Classname);
            builder.AddAttribute(2, "style", Style);
            builder.AddMultipleAttributes(3, UserAttributes);
            builder.AddContent(4, ChildContent);
            builder.CloseElement();
        }
    }
}
