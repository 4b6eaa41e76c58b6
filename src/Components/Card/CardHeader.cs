/*
 * Renders a card header as one div with a bottom border, fixed p-4 padding and semibold text
 * around ChildContent, and appends the caller's Class after these defaults; the Header slot of
 * Card takes its padding from the card's Padding instead.
 */
using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using Microsoft.AspNetCore.Components;
using CssBuilder = RalvoVio.UI.Builders.CssBuilder;
using ComponentBase = RalvoVio.UI.Components.Base.ComponentBase;

namespace RalvoVio.UI.Components.Card
{
    /// <summary>
    /// Card header section with border and consistent padding.
    /// </summary>
    public class CardHeader : ComponentBase
    {
        /// <summary>
        /// The content to display in the card header.
        /// </summary>
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        private string ComputedClass =>
            new CssBuilder()
                .AddClass("border-b border-neutral-200 dark:border-neutral-700")
                .AddClass("p-4")
                .AddClass("font-semibold text-neutral-900 dark:text-neutral-100")
                .AddClass(Class)
                .Build();

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            // Id is passed through as it is; Blazor leaves out an attribute whose value is null,
            // so an unset Id renders no id.
            __builder.AddAttribute(1, "class", ComputedClass);
            __builder.AddAttribute(2, "id", Id);
            __builder.AddContent(3, ChildContent);
            __builder.CloseElement();
        }
    }
}
