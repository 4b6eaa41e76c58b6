using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Enums;

namespace RalvoVio.UI.Components.Navbar;

/// <summary>
/// Navbar component providing an app-like navigation surface with sections and variants.
/// </summary>
public class Navbar : RalvoVio.UI.Components.Base.ComponentBase
{
    /// <summary>
    /// Size of the navbar (controls height and paddings)
    /// </summary>
    [Parameter]
    public RalvoVio.UI.Enums.Size Size { get; set; } = RalvoVio.UI.Enums.Size.Md;

    /// <summary>
    /// Visual variant of the navbar surface
    /// </summary>
    [Parameter]
    public Variant Variant { get; set; }

    /// <summary>
    /// Position of the navbar on the page ("static", "fixed", "sticky", "relative")
    /// </summary>
    [Parameter]
    public string Position { get; set; } = "static";

    /// <summary>
    /// Whether to show a bottom border
    /// </summary>
    [Parameter]
    public bool Bordered { get; set; } = true;

    /// <summary>
    /// Whether to apply a shadow when not bordered
    /// </summary>
    [Parameter]
    public bool Shadow { get; set; } = true;

    /// <summary>
    /// Main content (if no named sections are used)
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Content for the brand/logo section
    /// </summary>
    [Parameter]
    public RenderFragment? Brand { get; set; }

    /// <summary>
    /// Content for the start section
    /// </summary>
    [Parameter]
    public RenderFragment? Start { get; set; }

    /// <summary>
    /// Content for the center section
    /// </summary>
    [Parameter]
    public RenderFragment? Center { get; set; }

    /// <summary>
    /// Content for the end section
    /// </summary>
    [Parameter]
    public RenderFragment? End { get; set; }
    /// <summary>
    /// Adds backdrop blur with slight transparency
    /// </summary>
    [Parameter]
    public bool Blur { get; set; }

    /// <summary>
    /// Callback invoked when hamburger icons are clicked (for sidebar functionality); the hamburger
    /// button renders only when a handler is given
    /// </summary>
    [Parameter]
    public EventCallback OnHamburgerClick { get; set; }

    /// <summary>
    /// Additional classes for the brand section
    /// </summary>
    [Parameter]
    public string? BrandClass { get; set; }

    /// <summary>
    /// Additional classes for the start section
    /// </summary>
    [Parameter]
    public string? StartClass { get; set; }

    /// <summary>
    /// Additional classes for the center section
    /// </summary>
    [Parameter]
    public string? CenterClass { get; set; }

    /// <summary>
    /// Additional classes for the end section
    /// </summary>
    [Parameter]
    public string? EndClass { get; set; }

    /// <summary>
    /// Whether any named sections are provided
    /// </summary>
    private bool HasSections => Brand != null || Start != null || Center != null || End != null;

    /// <summary>
    /// Every Size value used must have an entry here, because the indexer throws
    /// KeyNotFoundException for a missing key.
    /// </summary>
    private static readonly Dictionary<RalvoVio.UI.Enums.Size, string> SizeClasses = new()
    {
        { RalvoVio.UI.Enums.Size.Xs, "h-12 px-3" },
        { RalvoVio.UI.Enums.Size.Sm, "h-14 px-4" },
        { RalvoVio.UI.Enums.Size.Md, "h-16 px-6" },
        { RalvoVio.UI.Enums.Size.Lg, "h-20 px-8" },
        { RalvoVio.UI.Enums.Size.Xl, "h-24 px-10" }
    };

    /// <summary>
    /// Variant has no default set here, so its default enum value must be one of these keys or
    /// rendering throws.
    /// </summary>
    private static readonly Dictionary<Variant, string> VariantClasses = new()
    {
        { Variant.Solid, "bg-white border-b border-neutral-200 dark:bg-neutral-800 dark:border-neutral-700" },
        { Variant.Outline, "bg-transparent border-b border-neutral-300 dark:border-neutral-600" },
        { Variant.Ghost, "bg-transparent" }
    };

    /// <summary>
    /// The lookup uses Position in lower case, and unknown values fall back to no class, which acts
    /// like "static". A null Position would throw on ToLower.
    /// </summary>
    private static readonly Dictionary<string, string> PositionClasses = new()
    {
        { "fixed", "fixed top-0 left-0 right-0 z-50" },
        { "sticky", "sticky top-0 z-50" },
        { "relative", "relative" },
        { "static", "" }
    };

    private const string HamburgerClass =
        "p-2 rounded-md text-neutral-700 hover:bg-neutral-100 dark:text-neutral-300 dark:hover:bg-neutral-700 transition-colors duration-200 ease-out motion-reduce:transition-none";

    private string BrandComputedClass =>
        new CssBuilder("flex items-center")
            .AddClass(BrandClass)
            .Build();

    private string StartComputedClass =>
        new CssBuilder("flex items-center gap-2")
            .AddClass(StartClass)
            .Build();

    private string CenterComputedClass =>
        new CssBuilder("flex items-center gap-2 flex-1 justify-center")
            .AddClass(CenterClass)
            .Build();

    private string EndComputedClass =>
        new CssBuilder("flex items-center gap-2 ml-auto")
            .AddClass(EndClass)
            .Build();

    private Dictionary<string, object> BuildNavbarAttributes()
    {
        // The caller's Class is added last so its utilities come after the built-in ones.
        var classes = new CssBuilder("flex items-center justify-between")
            .AddClass(SizeClasses[Size])
            .AddClass(VariantClasses[Variant])
            .AddClass(PositionClasses.GetValueOrDefault(Position.ToLower(), ""))
            .AddClass("shadow-md", Shadow && !Bordered)
            .AddClass("shadow-sm", Shadow && Bordered)
            .AddClass("backdrop-blur-md bg-opacity-90 dark:bg-opacity-90", Blur)
            .AddClass("transition-colors transition-shadow duration-200 md:duration-300 ease-out motion-reduce:transition-none")
            .AddClass(Class)
            .Build();

        // A "class" in AdditionalAttributes overwrites the whole computed class string rather than
        // merging with it.
        var attrs = new Dictionary<string, object>
        {
            ["class"] = classes
        };

        if (AdditionalAttributes != null)
        {
            foreach (var attr in AdditionalAttributes)
            {
                attrs[attr.Key] = attr.Value;
            }
        }

        return attrs;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "nav");
        builder.AddMultipleAttributes(1, BuildNavbarAttributes());
        // The click and mouse handlers come after the caller's attributes, so any of these events
        // passed in AdditionalAttributes is replaced.
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClickAsync));
        builder.AddAttribute(3, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseEnter));
        builder.AddAttribute(4, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseLeave));

        if (OnHamburgerClick.HasDelegate)
        {
            builder.OpenRegion(5);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", HamburgerClass);
            builder.AddAttribute(3, "aria-label", "Toggle sidebar");
            builder.AddAttribute(4, "onclick", OnHamburgerClick);
            builder.AddMarkupContent(5, "<svg class=\"w-6 h-6\" fill=\"none\" stroke=\"currentColor\" viewBox=\"0 0 24 24\"><path stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke-width=\"2\" d=\"M4 6h16M4 12h16M4 18h16\"></path></svg>");
            builder.CloseElement();
            builder.CloseRegion();
        }

        RenderSection(builder, 6, Brand, BrandComputedClass);
        RenderSection(builder, 7, Start, StartComputedClass);
        RenderSection(builder, 8, Center, CenterComputedClass);
        RenderSection(builder, 9, End, EndComputedClass);

        // ChildContent is dropped once any named section is given, so the two kinds of content
        // never render together.
        if (ChildContent != null && !HasSections)
        {
            builder.AddContent(10, ChildContent);
        }

        builder.CloseElement();
    }

    private static void RenderSection(RenderTreeBuilder builder, int sequence, RenderFragment? content, string cssClass)
    {
        // An empty section leaves no wrapper div, so layout classes such as ml-auto on End apply
        // only when that section has content.
        if (content == null) return;

        // The region lets each section use local sequence numbers 0-2 while the section is
        // optional.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", cssClass);
        builder.AddContent(2, content);
        builder.CloseElement();
        builder.CloseRegion();
    }
}
