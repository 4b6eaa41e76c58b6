/*
 * Renders a Blazor heading whose tag, h1 to h6, comes from a clamped Level, with a class attribute
 * built from utility CSS classes taken from static tables and switch expressions. OnParametersSet
 * clamps Level first. BuildRenderTree then picks the tag and calls BuildHeadingAttributes, which
 * joins the classes with CssBuilder and adds id, aria and caller-supplied attributes into one
 * dictionary. Later writes to that dictionary overwrite earlier keys, so a caller "class" in
 * AdditionalAttributes replaces the computed class string. Setting Size replaces the level-based
 * responsive size with one fixed size class.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Enums;

namespace RalvoVio.UI.Components.Heading;

/// <summary>
/// Class, Id, AdditionalAttributes and BuildAriaAttributes are used here but not declared, so they
/// come from the inherited base component.
/// </summary>
public class Heading : RalvoVio.UI.Components.Base.ComponentBase
{
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Out-of-range values are clamped in OnParametersSet, so 0 becomes 1 and 9 becomes 6.
    /// </summary>
    [Parameter]
    public int Level { get; set; } = 1; // 1-6

    /// <summary>
    /// When null, the heading keeps the three responsive size classes for its level; when set, one
    /// class from SizeClasses replaces them.
    /// </summary>
    [Parameter]
    public Size? Size { get; set; }

    /// <summary>
    /// Color drives three lookups: the plain text colour, the gradient palette and the underline
    /// border colour. The value must be a key of ColorClasses, or the indexer throws.
    /// </summary>
    [Parameter]
    public Color Color { get; set; }

    [Parameter]
    public FontWeight FontWeight { get; set; } = FontWeight.Bold;

    /// <summary>
    /// The default value of this enum is used unless set; None maps to an empty class.
    /// </summary>
    [Parameter]
    public TextTransform TextTransform { get; set; }

    [Parameter]
    public Spacing? MarginBottom { get; set; }

    [Parameter]
    public Spacing? MarginTop { get; set; }

    /// <summary>
    /// Null or any value not listed adds an empty class, so the browser's alignment applies.
    /// </summary>
    [Parameter]
    public string? TextAlign { get; set; } // left, center, right, justify

    /// <summary>
    /// "none" is also accepted; null or any other value falls back to leading-tight rather than to
    /// no class.
    /// </summary>
    [Parameter]
    public string? LineHeight { get; set; } // tight, snug, normal, relaxed, loose

    [Parameter]
    public string? LetterSpacing { get; set; } // tighter, tight, normal, wide, wider, widest

    [Parameter]
    public bool Truncate { get; set; }

    /// <summary>
    /// When true, classes are added that clip a gradient to the text and make the text colour
    /// transparent, so the gradient shows in place of the plain colour.
    /// </summary>
    [Parameter]
    public bool Gradient { get; set; }

    [Parameter]
    public bool Underline { get; set; }

    /// <summary>
    /// The clamp writes back into the parameter property before rendering, which keeps
    /// BuildRenderTree and LevelClasses within keys 1 to 6.
    /// </summary>
    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        
        // Ensure level is between 1-6
        if (Level < 1) Level = 1;
        // Without this clamp, Level 9 would fall to the h6 branch, but LevelClasses[9] would throw
        // while building attributes.
        if (Level > 6) Level = 6;
    }

    /// <summary>
    /// Writes happen in a fixed order (class, id, aria, caller attributes), so each later source
    /// overrides keys set by an earlier one.
    /// </summary>
    private Dictionary<string, object?> BuildHeadingAttributes()
    {
        // Each boolean-conditioned AddClass only contributes when its flag is true; Class goes
        // last so caller classes follow the computed ones.
        var cssBuilder = new CssBuilder()
            .AddClass(GetSizeClass())
            .AddClass(GetColorClass())
            .AddClass(FontWeightClasses[FontWeight])
            .AddClass(TextTransformClasses[TextTransform])
            .AddClass(GetMarginBottomClass())
            .AddClass(GetMarginTopClass())
            .AddClass(GetTextAlignClass())
            .AddClass(GetLineHeightClass())
            .AddClass(GetLetterSpacingClass())
            .AddClass("truncate", Truncate)
            .AddClass(GetGradientClass(), Gradient)
            .AddClass(GetUnderlineClass(), Underline)
            .AddClass("transition-colors duration-200")
            .AddClass(Class);

        var attributes = new Dictionary<string, object?>
        {
            ["class"] = cssBuilder.Build()
        };

        // Null, empty or whitespace Id adds no id attribute.
        if (!string.IsNullOrWhiteSpace(Id))
        {
            attributes["id"] = Id;
        }

        // Aria entries come after id, so an aria source that returns "id" would override it.
        foreach (var (key, value) in BuildAriaAttributes())
        {
            attributes[key] = value;
        }

        // Caller attributes go last and overwrite any key already present, including "class" and
        // "id".
        if (AdditionalAttributes is not null)
        {
            foreach (var attr in AdditionalAttributes)
            {
                attributes[attr.Key] = attr.Value;
            }
        }

        return attributes;
    }

    /// <summary>
    /// For example, Level 3 with no Size gives "text-2xl md:text-3xl lg:text-4xl", while Size.Lg
    /// gives just "text-xl".
    /// </summary>
    private string GetSizeClass()
    {
        // If Size is explicitly set, use it
        if (Size.HasValue)
        {
            return SizeClasses[Size.Value];
        }
        
        // Otherwise, use the level-based size
        return LevelClasses[Level];
    }

    private string GetColorClass() => ColorClasses[Color];

    private string GetMarginBottomClass()
    {
        // Null adds an empty class, while Spacing.None emits mb-0 explicitly; the two differ when
        // other styles set a margin.
        return MarginBottom.HasValue ? MarginBottomClasses[MarginBottom.Value] : "";
    }

    private string GetMarginTopClass()
    {
        return MarginTop.HasValue ? MarginTopClasses[MarginTop.Value] : "";
    }

    private string GetTextAlignClass()
    {
        return TextAlign switch
        {
            "left" => "text-left",
            "center" => "text-center",
            "right" => "text-right",
            "justify" => "text-justify",
            _ => ""
        };
    }

    private string GetLineHeightClass()
    {
        return LineHeight switch
        {
            "none" => "leading-none",
            "tight" => "leading-tight",
            "snug" => "leading-snug",
            "normal" => "leading-normal",
            "relaxed" => "leading-relaxed",
            "loose" => "leading-loose",
            _ => "leading-tight" // Default for headings
        };
    }

    private string GetLetterSpacingClass()
    {
        return LetterSpacing switch
        {
            "tighter" => "tracking-tighter",
            "tight" => "tracking-tight",
            "normal" => "tracking-normal",
            "wide" => "tracking-wide",
            "wider" => "tracking-wider",
            "widest" => "tracking-widest",
            _ => ""
        };
    }

    /// <summary>
    /// Danger uses the "error" palette; Default, Secondary and any other colour fall to the neutral
    /// gradient.
    /// </summary>
    private string GetGradientClass()
    {
        if (!Gradient) return "";
        
        return Color switch
        {
            Color.Primary => "bg-gradient-to-r from-primary-600 to-primary-400 dark:from-primary-400 dark:to-primary-200 bg-clip-text text-transparent",
            Color.Success => "bg-gradient-to-r from-success-600 to-success-400 dark:from-success-400 dark:to-success-200 bg-clip-text text-transparent",
            Color.Warning => "bg-gradient-to-r from-warning-600 to-warning-400 dark:from-warning-400 dark:to-warning-200 bg-clip-text text-transparent",
            Color.Danger => "bg-gradient-to-r from-error-600 to-error-400 dark:from-error-400 dark:to-error-200 bg-clip-text text-transparent",
            Color.Info => "bg-gradient-to-r from-info-600 to-info-400 dark:from-info-400 dark:to-info-200 bg-clip-text text-transparent",
            _ => "bg-gradient-to-r from-neutral-900 to-neutral-600 dark:from-neutral-100 dark:to-neutral-400 bg-clip-text text-transparent"
        };
    }

    /// <summary>
    /// Draws a two-pixel bottom border with padding below the text; colours not listed share the
    /// neutral border.
    /// </summary>
    private string GetUnderlineClass()
    {
        if (!Underline) return "";
        
        return Color switch
        {
            Color.Primary => "border-b-2 border-primary-600 dark:border-primary-400 pb-2",
            Color.Success => "border-b-2 border-success-600 dark:border-success-400 pb-2",
            Color.Warning => "border-b-2 border-warning-600 dark:border-warning-400 pb-2",
            Color.Danger => "border-b-2 border-error-600 dark:border-error-400 pb-2",
            Color.Info => "border-b-2 border-info-600 dark:border-info-400 pb-2",
            _ => "border-b-2 border-neutral-300 dark:border-neutral-700 pb-2"
        };
    }

    /// <summary>
    /// Each tag branch has its own sequence numbers (0 to 17), so when Level changes the renderer's
    /// diffing sees a different element rather than patching the old one.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        if (Level == 1)
        {
            __builder.OpenElement(0, "h1");
            __builder.AddMultipleAttributes(1, BuildHeadingAttributes());
            __builder.AddContent(2, ChildContent);
            __builder.CloseElement();
        }
        else if (Level == 2)
        {
            __builder.OpenElement(3, "h2");
            __builder.AddMultipleAttributes(4, BuildHeadingAttributes());
            __builder.AddContent(5, ChildContent);
            __builder.CloseElement();
        }
        else if (Level == 3)
        {
            __builder.OpenElement(6, "h3");
            __builder.AddMultipleAttributes(7, BuildHeadingAttributes());
            __builder.AddContent(8, ChildContent);
            __builder.CloseElement();
        }
        else if (Level == 4)
        {
            __builder.OpenElement(9, "h4");
            __builder.AddMultipleAttributes(10, BuildHeadingAttributes());
            __builder.AddContent(11, ChildContent);
            __builder.CloseElement();
        }
        else if (Level == 5)
        {
            __builder.OpenElement(12, "h5");
            __builder.AddMultipleAttributes(13, BuildHeadingAttributes());
            __builder.AddContent(14, ChildContent);
            __builder.CloseElement();
        }
        else
        {
            __builder.OpenElement(15, "h6");
            __builder.AddMultipleAttributes(16, BuildHeadingAttributes());
            __builder.AddContent(17, ChildContent);
            __builder.CloseElement();
        }
    }

    /// <summary>
    /// Keys 1 to 6 match the range OnParametersSet enforces; each entry steps up at the md and lg
    /// breakpoints.
    /// </summary>
    private static readonly Dictionary<int, string> LevelClasses = new()
    {
        { 1, "text-4xl md:text-5xl lg:text-6xl" },
        { 2, "text-3xl md:text-4xl lg:text-5xl" },
        { 3, "text-2xl md:text-3xl lg:text-4xl" },
        { 4, "text-xl md:text-2xl lg:text-3xl" },
        { 5, "text-lg md:text-xl lg:text-2xl" },
        { 6, "text-base md:text-lg lg:text-xl" }
    };

    /// <summary>
    /// A Size value not listed here makes GetSizeClass throw when Size is set.
    /// </summary>
    private static readonly Dictionary<Size, string> SizeClasses = new()
    {
        { RalvoVio.UI.Enums.Size.Xs, "text-sm" },
        { RalvoVio.UI.Enums.Size.Sm, "text-base" },
        { RalvoVio.UI.Enums.Size.Md, "text-lg" },
        { RalvoVio.UI.Enums.Size.Lg, "text-xl" },
        { RalvoVio.UI.Enums.Size.Xl, "text-2xl" }
    };

    private static readonly Dictionary<Color, string> ColorClasses = new()
    {
        { Color.Default, "text-neutral-900 dark:text-neutral-100" },
        { Color.Primary, "text-primary-600 dark:text-primary-400" },
        { Color.Secondary, "text-neutral-600 dark:text-neutral-400" },
        { Color.Success, "text-success-600 dark:text-success-400" },
        { Color.Warning, "text-warning-600 dark:text-warning-400" },
        { Color.Danger, "text-error-600 dark:text-error-400" },
        { Color.Info, "text-info-600 dark:text-info-400" }
    };

    /// <summary>
    /// The default FontWeight.Bold makes headings bold unless the caller overrides it.
    /// </summary>
    private static readonly Dictionary<FontWeight, string> FontWeightClasses = new()
    {
        { FontWeight.Thin, "font-thin" },
        { FontWeight.ExtraLight, "font-extralight" },
        { FontWeight.Light, "font-light" },
        { FontWeight.Normal, "font-normal" },
        { FontWeight.Medium, "font-medium" },
        { FontWeight.SemiBold, "font-semibold" },
        { FontWeight.Bold, "font-bold" },
        { FontWeight.ExtraBold, "font-extrabold" },
        { FontWeight.Black, "font-black" }
    };

    private static readonly Dictionary<TextTransform, string> TextTransformClasses = new()
    {
        { TextTransform.None, "" },
        { TextTransform.Uppercase, "uppercase" },
        { TextTransform.Lowercase, "lowercase" },
        { TextTransform.Capitalize, "capitalize" }
    };

    /// <summary>
    /// Spacing steps map to a non-linear scale, e.g. MD gives mb-4 and XXL gives mb-10.
    /// </summary>
    private static readonly Dictionary<Spacing, string> MarginBottomClasses = new()
    {
        { Spacing.None, "mb-0" },
        { Spacing.XXS, "mb-0.5" },
        { Spacing.XS, "mb-1" },
        { Spacing.SM, "mb-2" },
        { Spacing.MD, "mb-4" },
        { Spacing.LG, "mb-6" },
        { Spacing.XL, "mb-8" },
        { Spacing.XXL, "mb-10" }
    };

    /// <summary>
    /// Mirrors MarginBottomClasses with top-margin classes, so equal Spacing values give equal top
    /// and bottom spacing.
    /// </summary>
    private static readonly Dictionary<Spacing, string> MarginTopClasses = new()
    {
        { Spacing.None, "mt-0" },
        { Spacing.XXS, "mt-0.5" },
        { Spacing.XS, "mt-1" },
        { Spacing.SM, "mt-2" },
        { Spacing.MD, "mt-4" },
        { Spacing.LG, "mt-6" },
        { Spacing.XL, "mt-8" },
        { Spacing.XXL, "mt-10" }
    };
}
