using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using Microsoft.AspNetCore.Components;
using ComponentBase = RalvoVio.UI.Components.Base.ComponentBase;

namespace RalvoVio.UI.Components.Card
{
    /// <summary>
    /// Card body section that provides consistent padding and text styling.
    /// </summary>
    public class CardBody : ComponentBase
    {
        /// <summary>
        /// The content to display in the card body.
        /// </summary>
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// The fixed p-4 padding goes first, and the caller's Class comes last so it can add to it.
        /// </summary>
        private string ComputedClass =>
            new RalvoVio.UI.Builders.CssBuilder()
                .AddClass("p-4")
                .AddClass("text-neutral-700 dark:text-neutral-300")
                .AddClass(Class)
                .Build();

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", ComputedClass);
            // The id attribute is always written, even when Id is null.
            __builder.AddAttribute(2, "id", Id);
            __builder.AddContent(3, ChildContent);
            __builder.CloseElement();
        }
    }
}
