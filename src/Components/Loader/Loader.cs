/*
 * Renders a loading indicator whose shape is picked by Type (spinner, dots, pulse, bars or ring),
 * sized and coloured through the static lookup tables below, with an optional caption after it.
 * BuildRenderTree wraps the indicator either in a fixed fullscreen overlay or in an inline flex
 * row. Both wrappers carry the status attributes from BuildLoaderAttributes. RenderLoader returns
 * one fragment that draws the chosen shape and then the caption, and both wrappers reuse it. Every
 * class string is rebuilt from the current parameters each time it is read, so a change to Size,
 * Color or Text shows on the next render with no cached state.
 */
using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace RalvoVio.UI.Components.Loader;

/// <summary>
/// Component for displaying loading indicators.
/// </summary>
public class Loader : RalvoVio.UI.Components.Base.ComponentBase
{
    /// <summary>
    /// Gets or sets the loader type.
    /// </summary>
    [Parameter]
    public LoaderType Type { get; set; }

    /// <summary>
    /// Gets or sets whether to show the loader.
    /// </summary>
    [Parameter]
    public bool Show { get; set; } = true;

    /// <summary>
    /// Gets or sets whether to show as overlay (fullscreen).
    /// </summary>
    [Parameter]
    public bool Overlay { get; set; }

    /// <summary>
    /// Gets or sets the loader text.
    /// </summary>
    [Parameter]
    public string? Text { get; set; }

    /// <summary>
    /// Gets or sets the loader text content.
    /// </summary>
    [Parameter]
    public RenderFragment? TextContent { get; set; }

    /// <summary>
    /// Gets or sets the loader size.
    /// </summary>
    [Parameter]
    public Size Size { get; set; } = Size.Md;

    /// <summary>
    /// Gets or sets the loader color.
    /// </summary>
    [Parameter]
    public Color Color { get; set; } = Color.Primary;

    /// <summary>
    /// Gets or sets whether the loader should be centered.
    /// </summary>
    [Parameter]
    public bool Centered { get; set; } = true;

    /// <summary>
    /// Gets or sets the overlay background color.
    /// </summary>
    [Parameter]
    public string? OverlayColor { get; set; } = "rgba(0, 0, 0, 0.5)";

    /// <summary>
    /// Spinner and ring share these square sizes; Md gives "h-8 w-8". A Size missing from the table
    /// makes GetValueOrDefault return null, which is then passed to AddClass.
    /// </summary>
    private static readonly Dictionary<Size, string> SpinnerSizeClasses = new()
    {
        [Size.Xs] = "h-4 w-4",
        [Size.Sm] = "h-6 w-6",
        [Size.Md] = "h-8 w-8",
        [Size.Lg] = "h-12 w-12",
        [Size.Xl] = "h-16 w-16"
    };

    /// <summary>
    /// Each of the three bouncing dots gets this size. For the same Size the dots are much smaller
    /// than the spinner: Md is 2.5 units against 8.
    /// </summary>
    private static readonly Dictionary<Size, string> DotSizeClasses = new()
    {
        [Size.Xs] = "h-1.5 w-1.5",
        [Size.Sm] = "h-2 w-2",
        [Size.Md] = "h-2.5 w-2.5",
        [Size.Lg] = "h-3 w-3",
        [Size.Xl] = "h-4 w-4"
    };

    /// <summary>
    /// Bars are tall and narrow: height grows from 4 to 12 units while width stays between 1 and
    /// 2.5.
    /// </summary>
    private static readonly Dictionary<Size, string> BarSizeClasses = new()
    {
        [Size.Xs] = "h-4 w-1",
        [Size.Sm] = "h-6 w-1",
        [Size.Md] = "h-8 w-1.5",
        [Size.Lg] = "h-10 w-2",
        [Size.Xl] = "h-12 w-2.5"
    };

    /// <summary>
    /// The pulse circle is the largest shape for each Size, from 8 up to 24 units square.
    /// </summary>
    private static readonly Dictionary<Size, string> PulseSizeClasses = new()
    {
        [Size.Xs] = "h-8 w-8",
        [Size.Sm] = "h-12 w-12",
        [Size.Md] = "h-16 w-16",
        [Size.Lg] = "h-20 w-20",
        [Size.Xl] = "h-24 w-24"
    };

    /// <summary>
    /// Each entry pairs a font size with a top margin that grows with Size, so the caption sits
    /// further from larger indicators; Lg gives "text-lg mt-3".
    /// </summary>
    private static readonly Dictionary<Size, string> TextSizeClasses = new()
    {
        [Size.Xs] = "text-xs mt-1.5",
        [Size.Sm] = "text-sm mt-2",
        [Size.Md] = "text-base mt-2.5",
        [Size.Lg] = "text-lg mt-3",
        [Size.Xl] = "text-xl mt-3.5"
    };

    /// <summary>
    /// The spinner takes its colour from this text colour through currentColor in its SVG. The ring
    /// builds its border colour from the same entry by replacing "text-" with "border-", so
    /// "text-success-600" becomes "border-success-600". Default and Secondary map to the same
    /// neutral shade.
    /// </summary>
    private static readonly Dictionary<Color, string> ColorClasses = new()
    {
        [Color.Default] = "text-neutral-600",
        [Color.Primary] = "text-primary-600",
        [Color.Secondary] = "text-neutral-600",
        [Color.Success] = "text-success-600",
        [Color.Warning] = "text-warning-500",
        [Color.Danger] = "text-error-600",
        [Color.Info] = "text-info-600"
    };

    /// <summary>
    /// Fill colours for dots, pulse and bars. A Color missing from the table falls back to
    /// "bg-primary-600" where the entry is looked up.
    /// </summary>
    private static readonly Dictionary<Color, string> BackgroundColorClasses = new()
    {
        [Color.Default] = "bg-neutral-600",
        [Color.Primary] = "bg-primary-600",
        [Color.Secondary] = "bg-neutral-600",
        [Color.Success] = "bg-success-600",
        [Color.Warning] = "bg-warning-500",
        [Color.Danger] = "bg-error-600",
        [Color.Info] = "bg-info-600"
    };

    /// <summary>
    /// Gets the computed overlay classes.
    /// </summary>
    protected string ComputedOverlayClass => new CssBuilder()
        .AddClass("fixed inset-0 z-50 flex items-center justify-center")
        .AddClass(Class)
        .Build();

    /// <summary>
    /// Gets the computed loader container classes.
    /// </summary>
    protected string ComputedLoaderContainerClass => new CssBuilder()
        .AddClass("flex flex-col items-center justify-center")
        .Build();

    /// <summary>
    /// Gets the computed inline container classes.
    /// </summary>
    protected string ComputedInlineContainerClass => new CssBuilder()
        .AddClass("flex items-center")
        .AddClass("justify-center", Centered)
        .AddClass("gap-2", !string.IsNullOrWhiteSpace(Text) || TextContent != null)
        .AddClass(Class)
        .Build();

    /// <summary>
    /// Gets the computed spinner classes.
    /// </summary>
    protected string ComputedSpinnerClass => new CssBuilder()
        .AddClass("animate-spin")
        .AddClass(SpinnerSizeClasses.GetValueOrDefault(Size))
        .AddClass(ColorClasses.GetValueOrDefault(Color))
        .Build();

    /// <summary>
    /// Gets the computed dots container classes.
    /// </summary>
    protected string ComputedDotsContainerClass => new CssBuilder()
        .AddClass("flex items-center gap-1.5")
        .Build();

    /// <summary>
    /// Gets the computed dot classes.
    /// </summary>
    protected string ComputedDotClass => new CssBuilder()
        .AddClass("rounded-full animate-bounce")
        .AddClass(DotSizeClasses.GetValueOrDefault(Size))
        .AddClass(BackgroundColorClasses.GetValueOrDefault(Color) ?? "bg-primary-600")
        .Build();

    /// <summary>
    /// Gets the computed pulse classes.
    /// </summary>
    protected string ComputedPulseClass => new CssBuilder()
        .AddClass("rounded-full animate-pulse")
        .AddClass(PulseSizeClasses.GetValueOrDefault(Size))
        .AddClass(BackgroundColorClasses.GetValueOrDefault(Color) ?? "bg-primary-600")
        .Build();

    /// <summary>
    /// Gets the computed bars container classes.
    /// </summary>
    protected string ComputedBarsContainerClass => new CssBuilder()
        .AddClass("flex items-center gap-1")
        .Build();

    /// <summary>
    /// Gets the computed bar classes.
    /// </summary>
    protected string ComputedBarClass => new CssBuilder()
        .AddClass("rounded-full animate-pulse")
        .AddClass(BarSizeClasses.GetValueOrDefault(Size))
        .AddClass(BackgroundColorClasses.GetValueOrDefault(Color) ?? "bg-primary-600")
        .Build();

    /// <summary>
    /// Gets the computed ring classes.
    /// </summary>
    protected string ComputedRingClass => new CssBuilder()
        .AddClass("rounded-full border-4 border-t-transparent animate-spin")
        .AddClass(SpinnerSizeClasses.GetValueOrDefault(Size))
        .AddClass(ColorClasses.GetValueOrDefault(Color)?.Replace("text-", "border-") ?? "border-primary-600")
        .Build();

    /// <summary>
    /// Gets the computed text classes.
    /// </summary>
    protected string ComputedTextClass => new CssBuilder()
        .AddClass("font-medium text-neutral-700 dark:text-neutral-300")
        .AddClass(TextSizeClasses.GetValueOrDefault(Size))
        .Build();

    /// <summary>
    /// Builds the complete HTML attributes dictionary for the loader.
    /// </summary>
    protected Dictionary<string, object?> BuildLoaderAttributes()
    {
        // Starts with the status role, a polite live region and aria-busy. Entries with the same
        // key that are added later replace these.
        var attributes = new Dictionary<string, object?>
        {
            ["role"] = "status",
            ["aria-live"] = "polite",
            ["aria-busy"] = "true"
        };

        // The background style is emitted only for the overlay, so inline loaders ignore
        // OverlayColor. A null or blank OverlayColor leaves the overlay with no background style.
        if (Overlay && !string.IsNullOrWhiteSpace(OverlayColor))
        {
            attributes["style"] = $"background-color: {OverlayColor}";
        }

        if (!string.IsNullOrWhiteSpace(Id))
            attributes["id"] = Id;

        // An explicit AriaLabel wins; otherwise Text is used. Only a null Text falls back to the
        // fixed label literal, so an empty or whitespace Text becomes the label as it is.
        if (!string.IsNullOrWhiteSpace(AriaLabel))
            attributes["aria-label"] = AriaLabel;
        else
            attributes["aria-label"] = Text ?? "Caricamento in corso";

        // Add ARIA attributes from ComponentBase
        foreach (var (key, value) in BuildAriaAttributes())
        {
            // Indexer assignment lets keys returned by BuildAriaAttributes overwrite role,
            // aria-label or any earlier entry of the same name.
            attributes[key] = value;
        }

        // Both wrappers spread this merged result onto their outer div.
        return MergeAttributes(attributes);
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // With Show false nothing is emitted, not even the status region, so the loader is left
        // out of the DOM instead of being hidden.
        if (!Show)
            return;

        // The overlay nests the indicator in an extra column container inside the fixed layer.
        // That container stacks the indicator and the caption vertically and centres them.
        if (Overlay)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", ComputedOverlayClass);
            __builder.AddMultipleAttributes(2, BuildLoaderAttributes());
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", ComputedLoaderContainerClass);
            __builder.AddContent(5, RenderLoader());
            __builder.CloseElement();
            __builder.CloseElement();
        }
        else
        {
            // Sequence numbers 6 to 9 are kept apart from the overlay branch's 0 to 5, so each
            // source position keeps a fixed number, as Blazor's diffing expects. The inline row
            // carries Class, adds justify-center when Centered is set, and adds gap-2 only when
            // there is a caption.
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", ComputedInlineContainerClass);
            __builder.AddMultipleAttributes(8, BuildLoaderAttributes());
            __builder.AddContent(9, RenderLoader());
            __builder.CloseElement();
        }
    }

    /// <summary>
    /// Returns a fragment rather than writing frames directly, so both wrappers can embed the same
    /// markup through AddContent. The lambda reads the parameters when it runs during rendering.
    /// </summary>
    private RenderFragment RenderLoader()
    {
        return __builder =>
        {
            // At most one branch matches a given Type. A Type outside these five draws no shape
            // and leaves only the caption, if there is one.
            if (Type == LoaderType.Spinner)
            {
                __builder.OpenElement(10, "svg");
                __builder.AddAttribute(11, "class", ComputedSpinnerClass);
                __builder.AddAttribute(12, "fill", "none");
                __builder.AddAttribute(13, "viewBox", "0 0 24 24");
                // Fixed SVG markup: a faint full circle behind a more opaque path, both painted
                // with currentColor. The colour class on the svg therefore sets their colour, and
                // animate-spin rotates the whole svg.
                __builder.AddMarkupContent(14, @"<circle class=""opacity-25"" cx=""12"" cy=""12"" r=""10"" stroke=""currentColor"" stroke-width=""4""></circle>
                <path class=""opacity-75"" fill=""currentColor"" d=""M4 12a8 8 0 018-8V0C5.373 0 0 5.373 0 12h4zm2 5.291A7.962 7.962 0 014 12H0c0 3.042 1.135 5.824 3 7.938l3-2.647z""></path>");
                __builder.CloseElement();
            }
            else if (Type == LoaderType.Dots)
            {
                __builder.OpenElement(15, "div");
                __builder.AddAttribute(16, "class", ComputedDotsContainerClass);
                __builder.OpenElement(17, "div");
                __builder.AddAttribute(18, "class", ComputedDotClass);
                // Delays step by 160ms, so the three dots bounce one after another at 0, 160 and
                // 320ms.
                __builder.AddAttribute(19, "style", "animation-delay: 0ms");
                __builder.CloseElement();
                // Whitespace markup between the sibling dots has no part in the layout; the
                // container's gap-1.5 spaces them.
                __builder.AddMarkupContent(20, "\n                ");
                __builder.OpenElement(21, "div");
                __builder.AddAttribute(22, "class", ComputedDotClass);
                __builder.AddAttribute(23, "style", "animation-delay: 160ms");
                __builder.CloseElement();
                __builder.AddMarkupContent(24, "\n                ");
                __builder.OpenElement(25, "div");
                __builder.AddAttribute(26, "class", ComputedDotClass);
                __builder.AddAttribute(27, "style", "animation-delay: 320ms");
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else if (Type == LoaderType.Pulse)
            {
                __builder.OpenElement(28, "div");
                __builder.AddAttribute(29, "class", ComputedPulseClass);
                __builder.CloseElement();
            }
            else if (Type == LoaderType.Bars)
            {
                // Four bars pulse with delays of 0, 160, 320 and 480ms, the same 160ms step as the
                // dots plus one more bar.
                __builder.OpenElement(30, "div");
                __builder.AddAttribute(31, "class", ComputedBarsContainerClass);
                __builder.OpenElement(32, "div");
                __builder.AddAttribute(33, "class", ComputedBarClass);
                __builder.AddAttribute(34, "style", "animation-delay: 0ms");
                __builder.CloseElement();
                __builder.AddMarkupContent(35, "\n                ");
                __builder.OpenElement(36, "div");
                __builder.AddAttribute(37, "class", ComputedBarClass);
                __builder.AddAttribute(38, "style", "animation-delay: 160ms");
                __builder.CloseElement();
                __builder.AddMarkupContent(39, "\n                ");
                __builder.OpenElement(40, "div");
                __builder.AddAttribute(41, "class", ComputedBarClass);
                __builder.AddAttribute(42, "style", "animation-delay: 320ms");
                __builder.CloseElement();
                __builder.AddMarkupContent(43, "\n                ");
                __builder.OpenElement(44, "div");
                __builder.AddAttribute(45, "class", ComputedBarClass);
                __builder.AddAttribute(46, "style", "animation-delay: 480ms");
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else if (Type == LoaderType.Ring)
            {
                // The ring is a bordered circle with a transparent top edge, so spinning it shows
                // a rotating gap.
                __builder.OpenElement(47, "div");
                __builder.AddAttribute(48, "class", ComputedRingClass);
                __builder.CloseElement();
            }

            // This uses the same condition as the gap-2 class on the inline row, so that spacing
            // appears exactly when this caption block is rendered.
            if (!string.IsNullOrWhiteSpace(Text) || TextContent != null)
            {
                __builder.OpenElement(49, "div");
                __builder.AddAttribute(50, "class", ComputedTextClass);
                // TextContent takes precedence. When both are set, Text is not shown, but it still
                // feeds the aria-label when AriaLabel is blank.
                if (TextContent != null)
                {
                    __builder.AddContent(51, TextContent);
                }
                else
                {
                    __builder.OpenElement(52, "span");
                    __builder.AddContent(53, Text);
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
        };
    }
}
