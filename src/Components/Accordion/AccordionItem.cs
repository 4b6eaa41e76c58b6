using System.ComponentModel;
using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Constants;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Rendering;
using ComponentBase = RalvoVio.UI.Components.Base.ComponentBase;

namespace RalvoVio.UI.Components.Accordion;

/// <summary>
/// Represents an individual item within an Accordion container.
/// Each AccordionItem can be independently expanded or collapsed.
/// Inherits styling context from the parent Accordion via cascading parameters.
/// </summary>
public class AccordionItem : ComponentBase
{
    // ============================================================================
    // STYLE MAPS
    // ============================================================================

    private static Dictionary<Size, string> PaddingClasses => CommonStyles.PaddingClasses;

    /// <summary>
    /// Header and content padding share identical steps per size, so header text and panel text
    /// line up on the same horizontal inset.
    /// </summary>
    private static Dictionary<Size, string> HeaderPaddingClasses = new Dictionary<Size, string>
    {
        [Size.Xs] = "px-3 py-2",
        [Size.Sm] = "px-3.5 py-2.5",
        [Size.Md] = "px-4 py-3",
        [Size.Lg] = "px-5 py-3.5",
        [Size.Xl] = "px-6 py-4"
    };

    /// <summary>
    /// Kept as its own map so content padding can change without moving the header.
    /// </summary>
    private static Dictionary<Size, string> ContentPaddingClasses = new Dictionary<Size, string>
    {
        [Size.Xs] = "px-3 py-2",
        [Size.Sm] = "px-3.5 py-2.5",
        [Size.Md] = "px-4 py-3",
        [Size.Lg] = "px-5 py-3.5",
        [Size.Xl] = "px-6 py-4"
    };

    /// <summary>
    /// Md and up add an "sm:" step, so the text grows one step at the small breakpoint. For
    /// example, Lg renders text-base, then text-lg.
    /// </summary>
    private static Dictionary<Size, string> TextSizeClasses = new Dictionary<Size, string>
    {
        [Size.Xs] = "text-xs",
        [Size.Sm] = "text-sm",
        [Size.Md] = "text-sm sm:text-base",
        [Size.Lg] = "text-base sm:text-lg",
        [Size.Xl] = "text-lg sm:text-xl"
    };

    /// <summary>
    /// Every Size member has an entry here. A new Size with no entry yields null from
    /// GetValueOrDefault, and CssBuilder drops null, so the icon gets no size class.
    /// </summary>
    private static Dictionary<Size, string> IconSizeClasses = new Dictionary<Size, string>
    {
        [Size.Xs] = "w-3.5 h-3.5",
        [Size.Sm] = "w-4 h-4",
        [Size.Md] = "w-5 h-5",
        [Size.Lg] = "w-5 h-5 sm:w-6 sm:h-6",
        [Size.Xl] = "w-6 h-6"
    };

    /// <summary>
    /// Full maps to rounded-2xl, not rounded-full, so a tall open panel keeps bounded corners.
    /// GetTopRoundedClass mirrors these steps for the top-only variant.
    /// </summary>
    private static Dictionary<Rounded, string> RoundedClasses = new Dictionary<Rounded, string>
    {
        [Rounded.None] = "rounded-none",
        [Rounded.Sm] = "rounded-sm",
        [Rounded.Md] = "rounded-md",
        [Rounded.Lg] = "rounded-lg",
        [Rounded.Xl] = "rounded-xl",
        [Rounded.Full] = "rounded-2xl"
    };

    // ============================================================================
    // CASCADING PARAMETERS (Inherited from Parent Accordion)
    // ============================================================================

    /// <summary>
    /// Cascading reference to the parent Accordion component.
    /// Provides access to shared state like Size, Rounded, Bordered, and Disabled.
    /// </summary>
    [CascadingParameter]
    public Accordion? Parent { get; set; }

    // ============================================================================
    // PARAMETERS
    // ============================================================================

    /// <summary>
    /// Custom header content. If provided, overrides the Title parameter.
    /// Allows for rich content like icons, badges, or custom HTML in the header.
    /// </summary>
    /// <example>
    /// <code>
    /// &lt;AccordionItem&gt;
    ///     &lt;Header&gt;
    ///         &lt;div class="flex items-center gap-2"&gt;
    ///             &lt;Icon Name="IconName.Settings" /&gt;
    ///             &lt;span&gt;Settings&lt;/span&gt;
    ///             &lt;Badge&gt;New&lt;/Badge&gt;
    ///         &lt;/div&gt;
    ///     &lt;/Header&gt;
    ///     &lt;Content&gt;...&lt;/Content&gt;
    /// &lt;/AccordionItem&gt;
    /// </code>
    /// </example>
    [Parameter]
    public RenderFragment? Header { get; set; }

    /// <summary>
    /// The title text displayed in the item header.
    /// Used when Header fragment is not provided.
    /// </summary>
    [Parameter]
    public string? Title { get; set; }

    /// <summary>
    /// Collapsible content displayed when the item is expanded.
    /// Can contain any Blazor component or HTML markup.
    /// </summary>
    [Parameter]
    public RenderFragment? Content { get; set; }

    /// <summary>
    /// Controls the initial open/closed state of this item.
    /// </summary>
    [Parameter]
    public bool IsOpenInitially { get; set; }

    /// <summary>
    /// Callback invoked when this item's open state changes.
    /// Receives the new expanded state (true = expanded, false = collapsed).
    /// </summary>
    [Parameter]
    public EventCallback<bool> OnToggle { get; set; }

    // ============================================================================
    // INTERNAL PROPERTIES
    // ============================================================================

    /// <summary>
    /// Unique identifier for this item, used by parent for state management.
    /// </summary>
    internal string ItemId => ComponentId;

    /// <summary>
    /// ID for the accordion content panel, used for aria-controls.
    /// </summary>
    private string ContentId => $"{ComponentId}-content";

    /// <summary>
    /// ID for the accordion header button, used for aria-labelledby.
    /// </summary>
    private string HeaderId => $"{ComponentId}-header";

    // ============================================================================
    // COMPUTED PROPERTIES (Cascading Inheritance)
    // ============================================================================

    /// <summary>
    /// Gets whether the accordion item is disabled (either directly or via parent).
    /// </summary>
    protected bool IsDisabled => Disabled || (Parent?.Disabled ?? false);

    /// <summary>
    /// Gets the inherited size from the parent Accordion.
    /// Controls header padding, text size, and overall visual scale.
    /// Defaults to Md if no parent is present.
    /// </summary>
    protected Size ParentSize => Parent?.Size ?? Size.Md;

    /// <summary>
    /// Gets the inherited rounded style from the parent Accordion.
    /// Controls border radius of header and content panels.
    /// Defaults to Md if no parent is present.
    /// </summary>
    protected Rounded ParentRounded => Parent?.Rounded ?? Rounded.Md;

    /// <summary>
    /// Gets whether borders are shown, inherited from parent Accordion.
    /// Defaults to true if no parent is present.
    /// </summary>
    protected bool ParentBordered => Parent?.Bordered ?? true;

    // ============================================================================
    // STATE PROPERTIES
    // ============================================================================

    /// <summary>
    /// Whether this item's content panel is currently visible.
    /// Managed by the parent Accordion component.
    /// </summary>
    protected bool IsOpen => Parent?.IsItemOpen(ComponentId) ?? IsOpenInitially;

    // ============================================================================
    // CSS CLASS PROPERTIES
    // ============================================================================

    /// <summary>
    /// Computes the CSS classes for the AccordionItem container.
    /// </summary>
    protected string ComputedClass =>
        new CssBuilder()
            // Base container styles
            .AddClass("w-full max-w-full")
            .AddClass("bg-white dark:bg-neutral-900")

            // Border styles - inherited from parent
            .AddClass("border dark:border-neutral-700/80", ParentBordered)
            .AddClass("border-neutral-200", ParentBordered && !IsOpen)
            .AddClass("border-primary-300 dark:border-primary-600/50", ParentBordered && IsOpen)

            // Rounding - inherited from parent
            .AddClass(RoundedClasses.GetValueOrDefault(ParentRounded, "rounded-md"))

            // Shadow and ring effects
            .AddClass("shadow-sm hover:shadow-md", !IsOpen)
            .AddClass("shadow-md ring-1 ring-primary-600 dark:ring-primary-600/30", IsOpen)

            // Transitions
            .AddClass("transition-all duration-300 ease-out")

            // Custom classes
            .AddClass(Class)
            .Build();

    /// <summary>
    /// Computes the CSS classes for the clickable header button.
    /// </summary>
    protected string HeaderComputedClass =>
        new CssBuilder()
            // Layout
            .AddClass("w-full flex items-center justify-between gap-2 sm:gap-3")
            .AddClass(HeaderPaddingClasses.GetValueOrDefault(ParentSize))
            .AddClass(TextSizeClasses.GetValueOrDefault(ParentSize))
            .AddClass("font-medium")

            // Text colors
            .AddClass("text-neutral-700 dark:text-neutral-200", !IsOpen)
            .AddClass("text-primary-700 dark:text-primary-300", IsOpen)

            // Background states
            .AddClass("bg-transparent")
            .AddClass("hover:bg-neutral-50 dark:hover:bg-neutral-800", !IsOpen && !IsDisabled)
            .AddClass("bg-primary-50/50 dark:bg-primary-900/20", IsOpen)

            // Rounded corners - inherited from parent
            .AddClass(RoundedClasses.GetValueOrDefault(ParentRounded, "rounded-md"), !IsOpen)
            .AddClass(GetTopRoundedClass(), IsOpen)

            // Transitions
            .AddClass("transition-all duration-200 ease-out")

            // Interactive states
            .AddClass("cursor-pointer select-none", !IsDisabled)
            .AddClass("opacity-40 cursor-not-allowed", IsDisabled)

            // Focus visible for keyboard navigation
            .AddClass("focus:outline-none focus-visible:ring-2 focus-visible:ring-primary-500 focus-visible:ring-inset")

            // Remove default button appearance
            .AddClass("appearance-none border-0")
            .Build();

    /// <summary>
    /// Gets the appropriate CSS class for top-rounded corners when open.
    /// </summary>
    private string GetTopRoundedClass() => ParentRounded switch
    {
        Rounded.None => "rounded-none",
        Rounded.Sm => "rounded-t-sm",
        Rounded.Md => "rounded-t-md",
        Rounded.Lg => "rounded-t-lg",
        Rounded.Xl => "rounded-t-xl",
        Rounded.Full => "rounded-t-2xl",
        _ => "rounded-t-md"
    };

    /// <summary>
    /// Computes the CSS classes for the chevron icon container.
    /// </summary>
    protected string IconComputedClass =>
        new CssBuilder()
            .AddClass("flex-shrink-0 flex items-center justify-center")
            .AddClass("text-neutral-400 dark:text-neutral-500", !IsOpen)
            .AddClass("text-primary-500 dark:text-primary-400", IsOpen)
            .AddClass("transition-colors duration-200")
            .Build();

    /// <summary>
    /// Computes the CSS classes for the SVG chevron with rotation animation.
    /// </summary>
    protected string IconSvgClass =>
        new CssBuilder()
            .AddClass(IconSizeClasses.GetValueOrDefault(ParentSize))

            // Rotation transition
            .AddClass("transform transition-transform duration-300 ease-out")

            // Rotate 180 degrees when expanded
            .AddClass("rotate-0", !IsOpen)
            .AddClass("rotate-180", IsOpen)
            .Build();

    /// <summary>
    /// Computes the CSS classes for the collapsible content panel.
    /// </summary>
    protected string ContentComputedClass =>
        new CssBuilder()
            // Padding based on size
            .AddClass(ContentPaddingClasses.GetValueOrDefault(ParentSize))

            // Text size based on size
            .AddClass(TextSizeClasses.GetValueOrDefault(ParentSize))

            // Soft color scheme for better reading
            .AddClass("text-neutral-600 dark:text-neutral-300")

            // Separator from header
            .AddClass("border-t border-neutral-100 dark:border-neutral-700/50")
            .Build();

    // ============================================================================
    // LIFECYCLE METHODS
    // ============================================================================

    /// <summary>
    /// Called when the component is initialized.
    /// Registers this item with the parent Accordion.
    /// </summary>
    protected override void OnInitialized()
    {
        // Base initialization runs first so ComponentId is available before it is used to register
        // with the parent.
        base.OnInitialized();

        // Register with parent accordion
        Parent?.RegisterItem(this);

        // If IsOpenInitially is true and we have a parent, mark as open
        if (IsOpenInitially && Parent != null)
        {
            // We need to initialize the parent's state
            _ = Parent.ToggleItemAsync(ComponentId);
        }
    }

    /// <summary>
    /// Cleanup when component is disposed.
    /// Unregisters from parent accordion.
    /// </summary>
    public override void Dispose()
    {
        // Unregisters before base disposal, so the parent holds no reference to an item that is
        // being torn down.
        Parent?.UnregisterItem(this);
        base.Dispose();
    }

    // ============================================================================
    // EVENT HANDLERS
    // ============================================================================

    /// <summary>
    /// Toggles the open/closed state of this item.
    /// Notifies parent and invokes OnToggle callback.
    /// </summary>
    protected async Task HandleToggleAsync()
    {
        // Covers both the item's own Disabled flag and a parent-wide disable. Neither the parent
        // state nor OnToggle changes while disabled.
        if (IsDisabled) return;

        // Without a parent there is no toggle state, so IsOpen stays at IsOpenInitially and the
        // callback reports that value.
        if (Parent != null)
        {
            await Parent.ToggleItemAsync(ComponentId);
        }

        // Runs after the parent toggle, so IsOpen already reflects the new state passed to the
        // callback.
        await OnToggle.InvokeAsync(IsOpen);
    }

    // ============================================================================
    // ATTRIBUTE BUILDING
    // ============================================================================

    /// <summary>
    /// Builds the complete attribute dictionary for the AccordionItem container.
    /// </summary>
    protected Dictionary<string, object> BuildItemAttributes()
    {
        // Class is always set first. MergeAttributes then combines it with any extra attributes.
        var attrs = new Dictionary<string, object>
        {
            ["class"] = ComputedClass
        };

        // A blank or whitespace Id is left out, so no empty id attribute is rendered.
        if (!string.IsNullOrWhiteSpace(Id))
        {
            attrs["id"] = Id!;
        }

        // Add base ARIA attributes
        foreach (var aria in BuildAriaAttributes())
        {
            // Writing by key lets an ARIA entry replace any earlier value with the same name.
            attrs[aria.Key] = aria.Value;
        }

        return MergeAttributes(attrs);
    }

    // ============================================================================
    // RENDERING
    // ============================================================================

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        // The explicit role below is added after the merged attributes, so it is applied on top of
        // them.
        __builder.AddMultipleAttributes(1, BuildItemAttributes());
        __builder.AddAttribute(2, "role", "presentation");
        {
            // --------------------------------------------------------------------
            // CLICKABLE HEADER
            // --------------------------------------------------------------------
            __builder.OpenElement(3, "button");
            __builder.AddAttribute(4, "type", "button");
            __builder.AddAttribute(5, "id", HeaderId);
            __builder.AddAttribute(6, "class", HeaderComputedClass);
            // Sets the native disabled attribute, so the browser also blocks clicks, not only
            // HandleToggleAsync.
            __builder.AddAttribute(7, "disabled", IsDisabled);
            __builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleToggleAsync));

            // Accessibility attributes
            __builder.AddAttribute(9, "role", "tab");
            // ToString gives "True" or "False". ARIA expects lowercase "true" or "false".
            __builder.AddAttribute(10, "aria-expanded", IsOpen.ToString().ToLower());
            __builder.AddAttribute(11, "aria-controls", ContentId);
            // Mirrors aria-expanded, so selection and expansion are reported together for the tab
            // role.
            __builder.AddAttribute(12, "aria-selected", IsOpen.ToString().ToLower());
            {
                // Header content
                __builder.OpenElement(13, "span");
                __builder.AddAttribute(14, "class", "flex-1 min-w-0 text-left truncate");
                {
                    // Header takes precedence. Title renders only when Header is null and Title
                    // has visible text. If neither is set, the span stays empty.
                    if (Header != null)
                    {
                        __builder.AddContent(15, Header);
                    }
                    else if (!string.IsNullOrWhiteSpace(Title))
                    {
                        __builder.OpenElement(16, "span");
                        __builder.AddAttribute(17, "class", "block truncate");
                        __builder.AddContent(18, Title);
                        __builder.CloseElement();
                    }
                }
                __builder.CloseElement();
                // Whitespace between the title span and the chevron keeps this layout consistent
                // with markup-authored rendering.
                __builder.AddMarkupContent(19, "\n\n        ");
                // Chevron icon on the right
                __builder.OpenElement(20, "span");
                __builder.AddAttribute(21, "class", IconComputedClass);
                // The chevron is decorative, so it is hidden from assistive technology. The state
                // is already conveyed by aria-expanded.
                __builder.AddAttribute(22, "aria-hidden", "true");
                {
                    __builder.OpenElement(23, "svg");
                    __builder.AddAttribute(24, "class", IconSvgClass);
                    __builder.AddAttribute(25, "viewBox", "0 0 24 24");
                    __builder.AddAttribute(26, "fill", "none");
                    __builder.AddAttribute(27, "stroke", "currentColor");
                    __builder.AddAttribute(28, "stroke-width", "2");
                    __builder.AddAttribute(29, "stroke-linecap", "round");
                    __builder.AddAttribute(30, "stroke-linejoin", "round");
                    // A downward chevron. The rotate-180 class from IconSvgClass turns it to point
                    // up when the item is open.
                    __builder.AddMarkupContent(31, "<polyline points=\"6 9 12 15 18 9\"></polyline>");
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
            __builder.CloseElement();

            // --------------------------------------------------------------------
            // COLLAPSIBLE CONTENT
            // --------------------------------------------------------------------
            if (IsOpen)
            {
                __builder.OpenElement(32, "div");
                // This id matches the header's aria-controls and exists only while the item is
                // open.
                __builder.AddAttribute(33, "id", ContentId);
                __builder.AddAttribute(34, "role", "tabpanel");
                __builder.AddAttribute(35, "aria-labelledby", HeaderId);
                __builder.AddAttribute(36, "class", ContentComputedClass);
                {
                    // A null Content renders an empty panel.
                    __builder.AddContent(37, Content);
                }
                __builder.CloseElement();
            }
        }
        __builder.CloseElement();
    }
}
