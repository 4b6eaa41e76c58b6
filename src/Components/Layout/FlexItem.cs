using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace RalvoVio.UI.Components.Layout;

/// <summary>
/// TailwindCSS FlexItem component for controlling flex item behavior.
/// </summary>
public class FlexItem : RalvoVio.UI.Components.Base.ComponentBase
{
    /// <summary>
    /// Gets or sets the flex item mode.
    /// </summary>
    [Parameter]
    public FlexItemMode Mode { get; set; } = FlexItemMode.None;

    /// <summary>
    /// Gets or sets the padding spacing.
    /// </summary>
    [Parameter]
    public Spacing Padding { get; set; } = Spacing.None;

    /// <summary>
    /// Gets or sets the child content.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Gets or sets the width value used in an arbitrary width class (e.g., "50%", "200px").
    /// </summary>
    [Parameter]
    public string? Width { get; set; }

    /// <summary>
    /// Gets or sets the max-width value.
    /// </summary>
    [Parameter]
    public string? MaxWidth { get; set; }

    /// <summary>
    /// Gets or sets the min-width value.
    /// </summary>
    [Parameter]
    public string? MinWidth { get; set; }

    /// <summary>
    /// Gets or sets the height value.
    /// </summary>
    [Parameter]
    public string? Height { get; set; }

    /// <summary>
    /// Gets or sets the min-height value.
    /// </summary>
    [Parameter]
    public string? MinHeight { get; set; }

    /// <summary>
    /// Gets or sets the max-height value.
    /// </summary>
    [Parameter]
    public string? MaxHeight { get; set; }

    private static readonly Dictionary<Spacing, string> PaddingClasses = new()
    {
        [Spacing.None] = "p-0",
        [Spacing.XXS] = "p-0.5",
        [Spacing.XS] = "p-1",
        [Spacing.SM] = "p-2",
        [Spacing.MD] = "p-4",
        [Spacing.LG] = "p-6",
        [Spacing.XL] = "p-8",
        [Spacing.XXL] = "p-10"
    };

    /// <summary>
    /// FlexItemMode.None has no entry, so the default mode adds no flex class.
    /// </summary>
    private static readonly Dictionary<FlexItemMode, string> FlexItemModeClasses = new()
    {
        [FlexItemMode.Default] = "flex-1",
        [FlexItemMode.Grow] = "flex-grow",
        [FlexItemMode.Shrink] = "flex-shrink"
    };

    /// <summary>
    /// Gets the computed CSS classes for the flex item.
    /// </summary>
    protected string ComputedClass => new CssBuilder()
        .AddClass(FlexItemModeClasses.GetValueOrDefault(Mode))
        .AddClass($"w-[{Width}]", !string.IsNullOrEmpty(Width))
        .AddClass($"max-w-[{MaxWidth}]", !string.IsNullOrEmpty(MaxWidth))
        .AddClass($"min-w-[{MinWidth}]", !string.IsNullOrEmpty(MinWidth))
        .AddClass($"h-[{Height}]", !string.IsNullOrEmpty(Height))
        .AddClass($"min-h-[{MinHeight}]", !string.IsNullOrEmpty(MinHeight))
        .AddClass($"max-h-[{MaxHeight}]", !string.IsNullOrEmpty(MaxHeight))
        .AddClass(PaddingClasses[Padding], Padding != Spacing.None)
        .AddClass(Class)
        .Build();

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", ComputedClass);
        if (!string.IsNullOrWhiteSpace(Id))
        {
            __builder.AddAttribute(2, "id", Id);
        }
        __builder.AddMultipleAttributes(3, AdditionalAttributes);
        __builder.AddContent(4, ChildContent);
        __builder.CloseElement();
    }
}
