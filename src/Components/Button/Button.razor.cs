/*
 * Renders a styled HTML button whose Tailwind class string is assembled from lookup tables for
 * size, variant-color pair and gap, plus optional rounding, shadow, width and the caller's extra
 * classes. BuildRenderTree emits one of two trees: a bare button, or, when Tooltip is non-empty, a
 * div that wraps the button and a tooltip span. Both trees take their button attributes from
 * BuildButtonAttributes, which reads ComputedClass, and both capture buttonRef; the tooltip tree
 * also captures tooltipRef. After the first render with a tooltip, OnAfterRenderAsync imports a
 * JavaScript module and creates a tooltip instance from those two element references. DisposeAsync
 * later releases the instance and then the module.
 */
using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Components.Icon;
using RalvoVio.UI.Constants;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace RalvoVio.UI.Components.Button;

/// <summary>
/// Implements IAsyncDisposable so that the JavaScript objects created for the tooltip can be
/// released when the component is removed.
/// </summary>
public class Button : Base.ComponentBase, IAsyncDisposable
{
    [Parameter] public string Text { get; set; } = string.Empty;
    [Parameter] public Variant Variant { get; set; } = Variant.Solid;
    [Parameter] public Color Color { get; set; } = Color.Default;
    [Parameter] public Size Size { get; set; } = Size.Md;
    [Parameter] public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Emitted as the HTML type attribute. The "button" default keeps a click inside a form from
    /// submitting it, which is what a button with no type does.
    /// </summary>
    [Parameter] public string Type { get; set; } = "button";
    [Parameter] public bool FullWidth { get; set; } = false;

    /// <summary>
    /// Nullable so that null turns rounding off: ComputedClass adds a rounding class only when a
    /// value is present. Shadow below follows the same rule.
    /// </summary>
    [Parameter] public Rounded? Rounded { get; set; } = Enums.Rounded.Md;
    [Parameter] public Spacing Gap { get; set; } = Spacing.SM;
    [Parameter] public Shadow? Shadow { get; set; } = Enums.Shadow.None;

    /// <summary>
    /// A fragment takes precedence over a name. IconStartName is rendered through the Icon
    /// component only when IconStart is null, and IconEnd and IconEndName follow the same rule.
    /// IconSize applies to both named icons.
    /// </summary>
    [Parameter] public RenderFragment? IconStart { get; set; }
    [Parameter] public IconName? IconStartName { get; set; }

    [Parameter] public RenderFragment? IconEnd { get; set; }
    [Parameter] public IconName? IconEndName { get; set; }
    [Parameter] public Size IconSize { get; set; } = Size.Sm;

    /// <summary>
    /// Replaces the spinner's default "animate-spin h-5 w-5" classes. A null, empty or whitespace
    /// value keeps the default.
    /// </summary>
    [Parameter] public string? LoadingSpinnerClass { get; set; }

    // Tooltip Support
    [Parameter] public string? Tooltip { get; set; }
    /// <summary>
    /// Chooses the tooltip's side. Its lowercased name is passed to the JavaScript initialiser, and
    /// it also selects the position and arrow class sets.
    /// </summary>
    [Parameter] public TooltipPosition TooltipPosition { get; set; } = TooltipPosition.Bottom;
    [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
    /// <summary>
    /// Filled by element reference capture in both render branches. It is read in
    /// OnAfterRenderAsync, which runs after the render has been applied, so the reference is valid
    /// there.
    /// </summary>
    private ElementReference buttonRef;
    /// <summary>
    /// Captured only in the tooltip branch, which renders under the same condition that
    /// OnAfterRenderAsync checks before initialising.
    /// </summary>
    private ElementReference tooltipRef;
    /// <summary>
    /// Owned by this component and released in DisposeAsync. It is set as soon as the import
    /// succeeds, even if creating the instance then fails, so disposal checks the module and the
    /// instance separately.
    /// </summary>
    private IJSObjectReference? tooltipModule;
    private IJSObjectReference? tooltipInstance;

    /// <summary>
    /// Takes one of two forms. A value with a w-, min-w- or max-w- prefix is added by ComputedClass
    /// as a class. Any other value is written by BuildButtonAttributes as an inline width style.
    /// Both places trim the value first.
    /// </summary>
    [Parameter] public string? Width { get; set; }
    [Parameter] public string? Style { get; set; }

    /// <summary>
    /// Static and shared by all instances. A Size missing from the table makes GetValueOrDefault
    /// return null, and that null is passed to AddClass as it is.
    /// </summary>
    private static readonly Dictionary<Size, string> SizeClasses = new()
    {
        [Size.Xs] = "text-xs px-2 py-1 h-7",
        [Size.Sm] = "text-sm px-3 py-1.5 h-8",
        [Size.Md] = "text-sm px-4 py-2 h-10",
        [Size.Lg] = "text-base px-5 py-2.5 h-12",
        [Size.Xl] = "text-lg px-6 py-3 h-14"
    };

    /// <summary>
    /// Holds one entry for each pair of the four variants and seven colors listed here, 28 in all.
    /// The Link/Default and Link/Primary entries are the same string. ComputedClass looks a pair up
    /// with TryGetValue, so a pair missing from the table adds no variant classes.
    /// </summary>
    private static readonly Dictionary<(Variant, Color), string> VariantColorClasses = new()
    {
        [(Variant.Solid, Color.Default)] = "border text-neutral-700 bg-white border-neutral-200 hover:bg-neutral-50 hover:border-neutral-300 active:bg-neutral-100 focus:ring-1 focus:ring-primary-500 dark:bg-neutral-800 dark:text-neutral-100 dark:border-neutral-700 dark:hover:bg-neutral-700 dark:hover:border-neutral-600 dark:active:bg-neutral-600",
        [(Variant.Solid, Color.Primary)] = "border text-white bg-primary-600 border-primary-600 hover:bg-primary-700 active:bg-primary-800 focus:ring-1 focus:ring-primary-500 dark:bg-primary-600 dark:hover:bg-primary-700 dark:active:bg-primary-800",
        [(Variant.Solid, Color.Secondary)] = "border text-white bg-neutral-600 border-neutral-600 hover:bg-neutral-700 active:bg-neutral-800 focus:ring-1 focus:ring-neutral-500 dark:bg-neutral-600 dark:hover:bg-neutral-700 dark:active:bg-neutral-800",
        [(Variant.Solid, Color.Success)] = "border text-white bg-success-600 border-success-600 hover:bg-success-700 active:bg-success-800 focus:ring-1 focus:ring-success-500 dark:bg-success-600 dark:hover:bg-success-700 dark:active:bg-success-800",
        [(Variant.Solid, Color.Warning)] = "border text-white bg-warning-500 border-warning-500 hover:bg-warning-600 active:bg-warning-700 focus:ring-1 focus:ring-warning-500 dark:bg-warning-500 dark:hover:bg-warning-600 dark:active:bg-warning-700",
        [(Variant.Solid, Color.Danger)] = "border text-white bg-error-600 border-error-600 hover:bg-error-700 active:bg-error-800 focus:ring-1 focus:ring-error-500 dark:bg-error-600 dark:hover:bg-error-700 dark:active:bg-error-800",
        [(Variant.Solid, Color.Info)] = "border text-white bg-info-600 border-info-600 hover:bg-info-700 active:bg-info-800 focus:ring-1 focus:ring-info-500 dark:bg-info-600 dark:hover:bg-info-700 dark:active:bg-info-800",
        [(Variant.Outline, Color.Default)] = "border text-neutral-700 border-neutral-300 bg-transparent hover:bg-neutral-50 hover:border-neutral-400 active:bg-neutral-100 focus:ring-1 focus:ring-neutral-300 dark:text-neutral-100 dark:border-neutral-600 dark:hover:bg-neutral-800 dark:hover:border-neutral-500",
        [(Variant.Outline, Color.Primary)] = "border text-primary-600 border-primary-600 bg-transparent hover:bg-primary-50 hover:border-primary-700 active:bg-primary-100 focus:ring-1 focus:ring-primary-500 dark:text-primary-400 dark:border-primary-400 dark:hover:bg-primary-950 dark:hover:border-primary-300",
        [(Variant.Outline, Color.Secondary)] = "border text-neutral-600 border-neutral-600 bg-transparent hover:bg-neutral-100 hover:border-neutral-700 active:bg-neutral-200 focus:ring-1 focus:ring-neutral-500 dark:text-neutral-400 dark:border-neutral-400 dark:hover:bg-neutral-950 dark:hover:border-neutral-300",
        [(Variant.Outline, Color.Success)] = "border text-success-600 border-success-600 bg-transparent hover:bg-success-50 hover:border-success-700 active:bg-success-100 focus:ring-1 focus:ring-success-500 dark:text-success-400 dark:border-success-400 dark:hover:bg-success-950 dark:hover:border-success-300",
        [(Variant.Outline, Color.Warning)] = "border text-warning-600 border-warning-600 bg-transparent hover:bg-warning-50 hover:border-warning-700 active:bg-warning-100 focus:ring-1 focus:ring-warning-500 dark:text-warning-400 dark:border-warning-400 dark:hover:bg-warning-950 dark:hover:border-warning-300",
        [(Variant.Outline, Color.Danger)] = "border text-error-600 border-error-600 bg-transparent hover:bg-error-50 hover:border-error-700 active:bg-error-100 focus:ring-1 focus:ring-error-500 dark:text-error-400 dark:border-error-400 dark:hover:bg-error-950 dark:hover:border-error-300",
        [(Variant.Outline, Color.Info)] = "border text-info-600 border-info-600 bg-transparent hover:bg-info-50 hover:border-info-700 active:bg-info-100 focus:ring-1 focus:ring-info-500 dark:text-info-400 dark:border-info-400 dark:hover:bg-info-950 dark:hover:border-info-300",
        [(Variant.Ghost, Color.Default)] = "border border-transparent text-neutral-700 bg-transparent hover:bg-neutral-100 active:bg-neutral-200 focus:ring-1 focus:ring-neutral-300 dark:text-neutral-100 dark:hover:bg-neutral-800 dark:active:bg-neutral-700",
        [(Variant.Ghost, Color.Primary)] = "border border-transparent text-primary-600 bg-transparent hover:bg-primary-100 active:bg-primary-200 focus:ring-1 focus:ring-primary-300 dark:text-primary-400 dark:hover:bg-primary-950 dark:active:bg-primary-900",
        [(Variant.Ghost, Color.Secondary)] = "border border-transparent text-neutral-600 bg-transparent hover:bg-neutral-100 active:bg-neutral-200 focus:ring-1 focus:ring-neutral-300 dark:text-neutral-400 dark:hover:bg-neutral-950 dark:active:bg-neutral-900",
        [(Variant.Ghost, Color.Success)] = "border border-transparent text-success-600 bg-transparent hover:bg-success-100 active:bg-success-200 focus:ring-1 focus:ring-success-300 dark:text-success-400 dark:hover:bg-success-950 dark:active:bg-success-900",
        [(Variant.Ghost, Color.Warning)] = "border border-transparent text-warning-600 bg-transparent hover:bg-warning-100 active:bg-warning-200 focus:ring-1 focus:ring-warning-300 dark:text-warning-400 dark:hover:bg-warning-950 dark:active:bg-warning-900",
        [(Variant.Ghost, Color.Danger)] = "border border-transparent text-error-600 bg-transparent hover:bg-error-100 active:bg-error-200 focus:ring-1 focus:ring-error-300 dark:text-error-400 dark:hover:bg-error-950 dark:active:bg-error-900",
        [(Variant.Ghost, Color.Info)] = "border border-transparent text-info-600 bg-transparent hover:bg-info-100 active:bg-info-200 focus:ring-1 focus:ring-info-300 dark:text-info-400 dark:hover:bg-info-950 dark:active:bg-info-900",
        [(Variant.Link, Color.Default)] = "border border-transparent text-primary-600 bg-transparent hover:text-primary-700 hover:underline active:text-primary-800 focus:ring-1 focus:ring-primary-300 dark:text-primary-400 dark:hover:text-primary-300 dark:active:text-primary-200",
        [(Variant.Link, Color.Primary)] = "border border-transparent text-primary-600 bg-transparent hover:text-primary-700 hover:underline active:text-primary-800 focus:ring-1 focus:ring-primary-300 dark:text-primary-400 dark:hover:text-primary-300 dark:active:text-primary-200",
        [(Variant.Link, Color.Secondary)] = "border border-transparent text-neutral-600 bg-transparent hover:text-neutral-700 hover:underline active:text-neutral-800 focus:ring-1 focus:ring-neutral-300 dark:text-neutral-400 dark:hover:text-neutral-300 dark:active:text-neutral-200",
        [(Variant.Link, Color.Success)] = "border border-transparent text-success-600 bg-transparent hover:text-success-700 hover:underline active:text-success-800 focus:ring-1 focus:ring-success-300 dark:text-success-400 dark:hover:text-success-300 dark:active:text-success-200",
        [(Variant.Link, Color.Warning)] = "border border-transparent text-warning-600 bg-transparent hover:text-warning-700 hover:underline active:text-warning-800 focus:ring-1 focus:ring-warning-300 dark:text-warning-400 dark:hover:text-warning-300 dark:active:text-warning-200",
        [(Variant.Link, Color.Danger)] = "border border-transparent text-error-600 bg-transparent hover:text-error-700 hover:underline active:text-error-800 focus:ring-1 focus:ring-error-300 dark:text-error-400 dark:hover:text-error-300 dark:active:text-error-200",
        [(Variant.Link, Color.Info)] = "border border-transparent text-info-600 bg-transparent hover:text-info-700 hover:underline active:text-info-800 focus:ring-1 focus:ring-info-300 dark:text-info-400 dark:hover:text-info-300 dark:active:text-info-200"
    };

    /// <summary>
    /// Maps Spacing to a flex gap class between the icon, label and icon spans. The default Gap,
    /// SM, gives "gap-2".
    /// </summary>
    private static readonly Dictionary<Spacing, string> GapClasses = new()
    {
        [Spacing.None] = "gap-0",
        [Spacing.XXS] = "gap-0.5",
        [Spacing.XS] = "gap-1",
        [Spacing.SM] = "gap-2",
        [Spacing.MD] = "gap-4",
        [Spacing.LG] = "gap-6",
        [Spacing.XL] = "gap-8",
        [Spacing.XXL] = "gap-10"
    };

    /// <summary>
    /// Rebuilt on every read, so it always reflects the current parameter values. It is read once
    /// per render, through BuildButtonAttributes.
    /// </summary>
    protected string ComputedClass
    {
        get
        {
            // Classes are added in this order: base layout, gap, typography, transition, focus,
            // size, then the Disabled, Loading and full-width classes, each paired with its
            // condition. w-full is tied to FullWidth only while Width is empty, so an explicit
            // Width overrides FullWidth. For example, FullWidth true with Width "200px" gives an
            // inline width and no w-full.
            var builder = new CssBuilder()
                .AddClass("inline-flex items-center justify-center select-none")
                .AddClass(GapClasses.GetValueOrDefault(Gap))
                .AddClass("font-medium")
                .AddClass("transition-colors duration-150")
                .AddClass("focus:outline-none")
                .AddClass(SizeClasses.GetValueOrDefault(Size))
                .AddClass("opacity-50 cursor-not-allowed", Disabled)
                .AddClass("cursor-wait", Loading)
                .AddClass("w-full", FullWidth && string.IsNullOrEmpty(Width));

            // Add width class if provided
            if (!string.IsNullOrEmpty(Width))
            {
                // Trimmed before the prefix test, so " w-20 " is recognised as the class w-20.
                // BuildButtonAttributes repeats the same test, so a given Width becomes either a
                // class or an inline style, never both.
                var w = Width.Trim();
                // If user passed a Tailwind class like "w-20", "min-w-0", "max-w-xs", add it as a class
                if (w.StartsWith("w-") || w.StartsWith("min-w-") || w.StartsWith("max-w-") || w.StartsWith("w-["))
                {
                    builder.AddClass(w);
                }
            }

            // Example: Variant.Outline with Color.Danger gives the error-colored border, text and
            // hover classes.
            if (VariantColorClasses.TryGetValue((Variant, Color), out var variantClasses))
            {
                builder.AddClass(variantClasses);
            }

            // Rounded and Shadow are looked up in the CommonStyles tables. A null value skips its
            // lookup, while the default Shadow.None is still looked up.
            if (Rounded.HasValue)
            {
                builder.AddClass(CommonStyles.RoundedClasses.GetValueOrDefault(Rounded.Value));
            }

            if (Shadow.HasValue)
            {
                builder.AddClass(CommonStyles.ShadowClasses.GetValueOrDefault(Shadow.Value));
            }

            // The caller's own classes are appended after every built-in class.
            builder.AddClass(Class);
            return builder.Build();
        }
    }

    /// <summary>
    /// Loading also disables the button, so no click can be dispatched while the spinner shows.
    /// Both render branches bind this value to the disabled attribute.
    /// </summary>
    protected bool IsDisabled => Disabled || Loading;

    /// <summary>
    /// Places the tooltip box outside the wrapper on the chosen side and centres it along the other
    /// axis with a translate. An unlisted value falls back to the Bottom set.
    /// </summary>
    protected string GetTooltipPositionClasses() => TooltipPosition switch
    {
        TooltipPosition.Top => "left-1/2 -translate-x-1/2 bottom-full mb-2",
        TooltipPosition.Bottom => "left-1/2 -translate-x-1/2 top-full mt-2",
        TooltipPosition.Left => "right-full top-1/2 -translate-y-1/2 mr-2",
        TooltipPosition.Right => "left-full top-1/2 -translate-y-1/2 ml-2",
        _ => "left-1/2 -translate-x-1/2 top-full mt-2"
    };

    /// <summary>
    /// Builds a zero-size box in which one colored border forms a triangle pointing back toward the
    /// button. For Top, the arrow sits below the box (top-full) and has a colored top border with
    /// transparent left and right borders, so it points down. The fallback matches Bottom.
    /// </summary>
    protected string GetTooltipArrowClasses()
    {
        return TooltipPosition switch
        {
            TooltipPosition.Top =>
                "block absolute left-1/2 -translate-x-1/2 top-full " +
                "w-0 h-0 border-l-[6px] border-l-transparent border-r-[6px] border-r-transparent " +
                "border-t-[6px] border-t-neutral-900 dark:border-t-neutral-700",

            TooltipPosition.Bottom =>
                "block absolute left-1/2 -translate-x-1/2 bottom-full " +
                "w-0 h-0 border-l-[6px] border-l-transparent border-r-[6px] border-r-transparent " +
                "border-b-[6px] border-b-neutral-900 dark:border-b-neutral-700",

            TooltipPosition.Left =>
                "block absolute left-full top-1/2 -translate-y-1/2 " +
                "w-0 h-0 border-t-[6px] border-t-transparent border-b-[6px] border-b-transparent " +
                "border-l-[6px] border-l-neutral-900 dark:border-l-neutral-700",

            TooltipPosition.Right =>
                "block absolute right-full top-1/2 -translate-y-1/2 " +
                "w-0 h-0 border-t-[6px] border-t-transparent border-b-[6px] border-b-transparent " +
                "border-r-[6px] border-r-neutral-900 dark:border-r-neutral-700",

            _ => "block absolute left-1/2 -translate-x-1/2 bottom-full " +
                "w-0 h-0 border-l-[6px] border-l-transparent border-r-[6px] border-r-transparent " +
                "border-b-[6px] border-b-neutral-900 dark:border-b-neutral-700"
        };
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The base hook runs first, on every render, before any tooltip work.
        await base.OnAfterRenderAsync(firstRender);

        // Initialisation runs once, on the first render, and only if Tooltip is non-empty at that
        // moment. A tooltip supplied only on a later render is not initialised here.
        if (firstRender && !string.IsNullOrEmpty(Tooltip))
        {
            try
            {
                // Imports the module dynamically through the JS runtime, from the library's static
                // content folder.
                tooltipModule = await JSRuntime.InvokeAsync<IJSObjectReference>(
                    "import", "./_content/RalvoVio.UI/tooltip.js");

                // Example: TooltipPosition.Left becomes "left".
                var position = TooltipPosition.ToString().ToLower();
                // The returned handle is kept so that DisposeAsync can call its dispose function.
                // A failure in either the import or this call is swallowed, and the button then
                // works without a tooltip.
                tooltipInstance = await tooltipModule.InvokeAsync<IJSObjectReference>(
                    "initTooltip", buttonRef, tooltipRef, position);
            }
            catch
            {
                // Ignore if tooltip fails to initialize
            }
        }
    }

    /// <summary>
    /// The instance's own "dispose" removes its listeners, then it is released before the module
    /// that created it. Each disposal has its own try block, so a failure on the first (for example
    /// a JSDisconnectedException after the circuit is gone) never skips the second. Both fields stay null when the tooltip was never initialised.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        if (tooltipInstance != null)
        {
            try
            {
                await tooltipInstance.InvokeVoidAsync("dispose");
                await tooltipInstance.DisposeAsync();
            }
            catch
            {
            }
        }

        if (tooltipModule != null)
        {
            try
            {
                await tooltipModule.DisposeAsync();
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Gathers the attributes that are splatted onto the button: type, class, an optional id, an
    /// optional style and the aria set. The dictionary then goes through MergeAttributes, and that
    /// result is returned.
    /// </summary>
    protected Dictionary<string, object?> BuildButtonAttributes()
    {
        var attrs = new Dictionary<string, object?>
        {
            ["type"] = Type,
            ["class"] = ComputedClass
        };

        // A null, empty or whitespace-only Id is left out rather than rendered.
        if (!string.IsNullOrWhiteSpace(Id))
            attrs["id"] = Id;

        // Handle Width & Style attributes
        if (!string.IsNullOrEmpty(Width))
        {
            var w = Width.Trim();
            // Uses the same prefix test as ComputedClass, inverted, so a value that is not a width
            // class becomes inline CSS.
            if (!(w.StartsWith("w-") || w.StartsWith("min-w-") || w.StartsWith("max-w-") || w.StartsWith("w-[")))
            {
                // Makes sure the caller's Style ends in a semicolon before the width is appended.
                // Example: Style "color:red" with Width "120px" gives "color:red;width:120px;".
                // With no Style the result is "width:120px;".
                var existingStyle = string.IsNullOrEmpty(Style) ? string.Empty :
                                     (Style.EndsWith(";") ? Style : Style + ";");
                attrs["style"] = existingStyle + "width:" + w + ";";
            }
            else if (!string.IsNullOrEmpty(Style))
            {
                // Here Width is a class, so Style passes through unchanged.
                attrs["style"] = Style;
            }
        }
        else if (!string.IsNullOrEmpty(Style))
        {
            attrs["style"] = Style;
        }

        // Aria entries are copied after the others, so an entry with the same key replaces the
        // earlier value.
        foreach (var kv in BuildAriaAttributes())
            attrs[kv.Key] = kv.Value;

        return MergeAttributes(attrs);
    }

    /// <summary>
    /// Sequence numbers are literal and distinct between the two branches: 0 to 41 for the tooltip
    /// branch and 42 to 73 for the plain one. Blazor's diffing relies on each number staying tied
    /// to its source position, so new output needs new constant numbers, never reused or computed
    /// ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // In the tooltip branch the button is wrapped in a div with the group class, so the
        // tooltip's group-hover classes respond to hovering anywhere in the wrapper.
        if (!string.IsNullOrEmpty(Tooltip))
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "inline-block group");

            __builder.OpenElement(2, "button");
            // In Blazor a later attribute wins, so the disabled value and the handlers added after
            // this line override any entry with the same name in the splatted dictionary.
            __builder.AddMultipleAttributes(3, BuildButtonAttributes());
            // Blazor leaves the attribute out when IsDisabled is false and renders it when true.
            __builder.AddAttribute(4, "disabled", IsDisabled);
            // Wires click, mouse enter and leave, focus and blur. Each handler is bound to this
            // component, so the component re-renders after the handler runs.
            __builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClickAsync));
            __builder.AddAttribute(6, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseEnter));
            __builder.AddAttribute(7, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseLeave));
            __builder.AddAttribute(8, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, OnFocus));
            __builder.AddAttribute(9, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, OnBlur));
            __builder.AddElementReferenceCapture(10, __value => buttonRef = __value);

            // While loading, the spinner replaces both icons, but the text or child content still
            // renders.
            if (Loading)
            {
                __builder.OpenElement(11, "span");
                __builder.AddAttribute(12, "class", "inline-flex items-center justify-center");
                __builder.OpenElement(13, "svg");
                // A null or whitespace LoadingSpinnerClass falls back to the default spin and size
                // classes.
                __builder.AddAttribute(14, "class", !string.IsNullOrWhiteSpace(LoadingSpinnerClass) ? LoadingSpinnerClass : "animate-spin h-5 w-5");
                __builder.AddAttribute(15, "fill", "none");
                __builder.AddAttribute(16, "viewBox", "0 0 24 24");
                __builder.AddMarkupContent(17, "<circle class=\"opacity-25\" cx=\"12\" cy=\"12\" r=\"10\" stroke=\"currentColor\" stroke-width=\"4\"></circle>\n                        <path class=\"opacity-75\" fill=\"currentColor\" d=\"M4 12a8 8 0 018-8V0C5.373 0 0 5.373 0 12h4zm2 5.291A7.962 7.962 0 014 12H0c0 3.042 1.135 5.824 3 7.938l3-2.647z\"></path>");
                __builder.CloseElement();
                __builder.CloseElement();
            }

            if (!Loading)
            {
                // An icon span is rendered only when a fragment or a name is set. Inside it the
                // fragment is used first, and the name is used only when there is no fragment.
                if (IconStart != null || IconStartName.HasValue)
                {
                    __builder.OpenElement(18, "span");
                    __builder.AddAttribute(19, "class", "inline-flex items-center");
                    if (IconStart != null)
                    {
                        __builder.AddContent(20, IconStart);
                    }
                    else if (IconStartName.HasValue)
                    {
                        __builder.OpenComponent<Icon.Icon>(21);
                        __builder.AddComponentParameter(22, "Name", IconStartName.Value);
                        __builder.AddComponentParameter(23, "Size", IconSize);
                        __builder.CloseComponent();
                    }
                    __builder.CloseElement();
                }
            }

            // ChildContent wins when both Text and ChildContent are given. With empty Text and no
            // ChildContent, no label span is rendered.
            if (!string.IsNullOrEmpty(Text) && ChildContent == null)
            {
                __builder.OpenElement(24, "span");
                __builder.AddContent(25, Text);
                __builder.CloseElement();
            }
            else if (ChildContent != null)
            {
                __builder.OpenElement(26, "span");
                __builder.AddContent(27, ChildContent);
                __builder.CloseElement();
            }

            if (!Loading)
            {
                if (IconEnd != null || IconEndName.HasValue)
                {
                    __builder.OpenElement(28, "span");
                    __builder.AddAttribute(29, "class", "inline-flex items-center");
                    if (IconEnd != null)
                    {
                        __builder.AddContent(30, IconEnd);
                    }
                    else if (IconEndName.HasValue)
                    {
                        __builder.OpenComponent<Icon.Icon>(31);
                        __builder.AddComponentParameter(32, "Name", IconEndName.Value);
                        __builder.AddComponentParameter(33, "Size", IconSize);
                        __builder.CloseComponent();
                    }
                    __builder.CloseElement();
                }
            }

            // Closes the button. The tooltip that follows is its sibling inside the wrapper div.
            __builder.CloseElement();

            // A whitespace text node between the button and the tooltip span.
            __builder.AddMarkupContent(34, "\n\n        ");

            __builder.OpenElement(35, "span");
            __builder.AddAttribute(36, "role", "tooltip");
            // The tooltip stays hidden (opacity 0, scaled down) until the wrapper is hovered. It
            // then appears after a 300 ms delay and hides with no delay. pointer-events-none stops
            // it from catching the pointer.
            __builder.AddAttribute(37, "class", "fixed z-[9999] opacity-0 scale-95 transition-all duration-500 " +
                "pointer-events-none whitespace-nowrap " +
                "group-hover:opacity-100 group-hover:scale-100 " +
                "delay-0 group-hover:delay-300");
            // This element is the second reference passed to initTooltip.
            __builder.AddElementReferenceCapture(38, __value => tooltipRef = __value);


            // The inner box carries the visible styling and the Tooltip text. Dark mode swaps its
            // background and text color.
            __builder.OpenElement(39, "span");
            __builder.AddAttribute(40, "class",
                "block px-3 py-1.5 text-sm font-normal text-black " +
                "bg-neutral-300/95 backdrop-blur-sm rounded-lg shadow-xl " +
                "dark:bg-neutral-700/95 dark:text-white");
            __builder.AddContent(41, Tooltip);
            __builder.CloseElement();

            // Closes the tooltip span, then the wrapper div.
            __builder.CloseElement();
            __builder.CloseElement();
            // Returns early so that the plain branch below does not render a second button.
            return;
        }

        // The plain branch builds the same button as the tooltip branch, with the same attributes
        // and handlers, but has no wrapper and uses sequence numbers 42 to 73.
        __builder.OpenElement(42, "button");
        __builder.AddMultipleAttributes(43, BuildButtonAttributes());
        __builder.AddAttribute(44, "disabled", IsDisabled);
        __builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClickAsync));
        __builder.AddAttribute(46, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseEnter));
        __builder.AddAttribute(47, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseLeave));
        __builder.AddAttribute(48, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, OnFocus));
        __builder.AddAttribute(49, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, OnBlur));
        __builder.AddElementReferenceCapture(50, __value => buttonRef = __value);

        // Same spinner as in the tooltip branch: it replaces the icons, while the label still
        // shows.
        if (Loading)
        {
            __builder.OpenElement(51, "span");
            __builder.AddAttribute(52, "class", "inline-flex items-center justify-center");
            __builder.OpenElement(53, "svg");
            __builder.AddAttribute(54, "class", !string.IsNullOrWhiteSpace(LoadingSpinnerClass) ? LoadingSpinnerClass : "animate-spin h-5 w-5");
            __builder.AddAttribute(55, "fill", "none");
            __builder.AddAttribute(56, "viewBox", "0 0 24 24");
            __builder.AddMarkupContent(57, "<circle class=\"opacity-25\" cx=\"12\" cy=\"12\" r=\"10\" stroke=\"currentColor\" stroke-width=\"4\"></circle>\n                    <path class=\"opacity-75\" fill=\"currentColor\" d=\"M4 12a8 8 0 018-8V0C5.373 0 0 5.373 0 12h4zm2 5.291A7.962 7.962 0 014 12H0c0 3.042 1.135 5.824 3 7.938l3-2.647z\"></path>");
            __builder.CloseElement();
            __builder.CloseElement();
        }

        // Leading icon, with the same precedence of fragment over name as above.
        if (!Loading)
        {
            if (IconStart != null || IconStartName.HasValue)
            {
                __builder.OpenElement(58, "span");
                __builder.AddAttribute(59, "class", "inline-flex items-center");
                if (IconStart != null)
                {
                    __builder.AddContent(60, IconStart);
                }
                else if (IconStartName.HasValue)
                {
                    __builder.OpenComponent<Icon.Icon>(61);
                    __builder.AddComponentParameter(62, "Name", IconStartName.Value);
                    __builder.AddComponentParameter(63, "Size", IconSize);
                    __builder.CloseComponent();
                }
                __builder.CloseElement();
            }
        }

        // Label span, with the same rule: ChildContent wins over Text, and neither gives no span.
        if (!string.IsNullOrEmpty(Text) && ChildContent == null)
        {
            __builder.OpenElement(64, "span");
            __builder.AddContent(65, Text);
            __builder.CloseElement();
        }
        else if (ChildContent != null)
        {
            __builder.OpenElement(66, "span");
            __builder.AddContent(67, ChildContent);
            __builder.CloseElement();
        }

        // Trailing icon, hidden while loading, with the fragment used before the name.
        if (!Loading)
        {
            if (IconEnd != null || IconEndName.HasValue)
            {
                __builder.OpenElement(68, "span");
                __builder.AddAttribute(69, "class", "inline-flex items-center");
                if (IconEnd != null)
                {
                    __builder.AddContent(70, IconEnd);
                }
                else if (IconEndName.HasValue)
                {
                    __builder.OpenComponent<Icon.Icon>(71);
                    __builder.AddComponentParameter(72, "Name", IconEndName.Value);
                    __builder.AddComponentParameter(73, "Size", IconSize);
                    __builder.CloseComponent();
                }
                __builder.CloseElement();
            }
        }

        // Closes the button. This branch renders no tooltip markup and captures no tooltipRef.
        __builder.CloseElement();
    }

}
