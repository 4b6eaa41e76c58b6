using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace RalvoVio.UI.Components.Layout;

/// <summary>
/// TailwindCSS Flex component.
/// Supports flex-direction, align-items, justify, gap, and flex-wrap.
/// </summary>
public class Flex : RalvoVio.UI.Components.Base.ComponentBase
{
    /// <summary>
    /// Gets or sets the flex direction.
    /// </summary>
    [Parameter]
    public Orientation Direction { get; set; } = Orientation.Horizontal;

    /// <summary>
    /// Gets or sets the align-items property.
    /// </summary>
    [Parameter]
    public Items Items { get; set; }

    /// <summary>
    /// Gets or sets the justify-content property.
    /// </summary>
    [Parameter]
    public Justify Justify { get; set; }

    /// <summary>
    /// Gets or sets the gap between items.
    /// </summary>
    [Parameter]
    public Size Gap { get; set; } = Size.Md;

    /// <summary>
    /// Gets or sets the padding spacing.
    /// </summary>
    [Parameter]
    public Spacing Padding { get; set; } = Spacing.None;

    /// <summary>
    /// Gets or sets custom padding value (overrides Padding if set).
    /// Format: "p-4", "px-6", "py-3", etc.
    /// </summary>
    [Parameter]
    public string PaddingCustom { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets whether to wrap items.
    /// </summary>
    [Parameter]
    public bool Wrap { get; set; }

    /// <summary>
    /// Gets or sets whether the flex container should take full width.
    /// </summary>
    [Parameter]
    public bool FullWidth { get; set; }

    /// <summary>
    /// Gets or sets whether the flex container should take full height.
    /// </summary>
    [Parameter]
    public bool FullHeight { get; set; }

    /// <summary>
    /// Gets or sets whether to use inline-flex instead of flex.
    /// </summary>
    [Parameter]
    public bool Inline { get; set; }

    /// <summary>
    /// Gets or sets whether to reverse the flex direction.
    /// </summary>
    [Parameter]
    public bool Reverse { get; set; }

    /// <summary>
    /// Gets or sets the child content to be rendered inside the flex container.
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Direction picks the base row or column class; Reverse then adds a reverse class on top of
    /// it.
    /// </summary>
    private static readonly Dictionary<Orientation, string> DirectionClasses = new()
    {
        [Orientation.Horizontal] = "flex-row",
        [Orientation.Vertical] = "flex-col"
    };

    private static readonly Dictionary<Items, string> ItemsClasses = new()
    {
        [Items.Start] = "items-start",
        [Items.Center] = "items-center",
        [Items.End] = "items-end",
        [Items.Stretch] = "items-stretch",
        [Items.Baseline] = "items-baseline"
    };

    private static readonly Dictionary<Justify, string> JustifyClasses = new()
    {
        [Justify.Start] = "justify-start",
        [Justify.Center] = "justify-center",
        [Justify.End] = "justify-end",
        [Justify.Between] = "justify-between",
        [Justify.Around] = "justify-around",
        [Justify.Evenly] = "justify-evenly"
    };

    private static readonly Dictionary<Size, string> GapClasses = new()
    {
        [Size.Xs] = "gap-1",
        [Size.Sm] = "gap-2",
        [Size.Md] = "gap-4",
        [Size.Lg] = "gap-6",
        [Size.Xl] = "gap-8"
    };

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
    /// Gets the computed CSS classes for the flex container.
    /// </summary>
    protected string ComputedClass => new CssBuilder()
        .AddClass("flex", !Inline)
        .AddClass("inline-flex", Inline)
        .AddClass(DirectionClasses.GetValueOrDefault(Direction))
        .AddClass("flex-row-reverse", Direction == Orientation.Horizontal && Reverse)
        .AddClass("flex-col-reverse", Direction == Orientation.Vertical && Reverse)
        .AddClass(ItemsClasses.GetValueOrDefault(Items))
        .AddClass(JustifyClasses.GetValueOrDefault(Justify))
        .AddClass(GapClasses.GetValueOrDefault(Gap))
        .AddClass("flex-wrap", Wrap)
        .AddClass("flex-nowrap", !Wrap)
        .AddClass("w-full", FullWidth)
        .AddClass("h-full", FullHeight)
        .AddClass(PaddingCustom, !string.IsNullOrWhiteSpace(PaddingCustom))
        .AddClass(PaddingClasses.GetValueOrDefault(Padding), string.IsNullOrWhiteSpace(PaddingCustom))
        .AddClass(Class)
        .Build();

    /// <summary>
    /// Builds the complete HTML attributes dictionary for the flex container.
    /// </summary>
    protected Dictionary<string, object?> BuildFlexAttributes()
    {
        // Class is computed into the dictionary before merging, so MergeAttributes determines
        // whether a caller-supplied class can replace it.
        var attributes = new Dictionary<string, object?>
        {
            ["class"] = ComputedClass
        };

        if (!string.IsNullOrWhiteSpace(Id))
            attributes["id"] = Id;

        // Add ARIA attributes
        foreach (var (key, value) in BuildAriaAttributes())
        {
            attributes[key] = value;
        }

        return MergeAttributes(attributes);
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddMultipleAttributes(1, BuildFlexAttributes());
        // Handlers are added after the merged attributes, so these event attributes take effect
        // over any same-named ones passed in.
        __builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClickAsync));
        __builder.AddAttribute(3, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseEnter));
        __builder.AddAttribute(4, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseLeave));
        __builder.AddAttribute(5, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, OnFocus));
        __builder.AddAttribute(6, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, OnBlur));
        __builder.AddContent(7, ChildContent);
        __builder.CloseElement();
    }
}
