using Microsoft.AspNetCore.Components;

namespace RalvoVio.UI.Components.Layout;

/// <summary>
/// Represents a body section of a web page.
/// </summary>
public class Body : ComponentBase
{
    /// <summary>
    /// Gets or sets the child content to be rendered inside the body.
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <inheritdoc />
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Sets page-wide background and text colors for light and dark themes on the body element
        // itself.
        __builder.OpenElement(0, "body");
        __builder.AddAttribute(1, "class", "bg-white dark:bg-neutral-900 text-neutral-900 dark:text-neutral-100");
        __builder.AddContent(2, ChildContent);
        __builder.CloseElement();
    }
}
