using System.Collections.Generic;
using System.Threading.Tasks;
using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace RalvoVio.UI.Components.Sidebar
{
    /// <summary>
    /// Sidebar enterprise component built on Tailwind CSS with support for different positions, sizes, and variants.
    /// </summary>
    /// <remarks>
    /// This component renders a flexible sidebar container that supports fixed, static, and relative positioning
    /// with multiple size options and color variants. It includes header, body, and footer slots for content placement.
    ///
    /// USAGE NOTE: Supporta la modalità responsiva: passa <c>Responsive="true"</c> e controlla lo stato
    /// con <c>IsOpen</c> e <c>IsOpenChanged</c> per gestire il toggle.
    ///
    /// SIZE USAGE: Use <see cref="RalvoVio.UI.Enums.Size.Xs" />, <see cref="RalvoVio.UI.Enums.Size.Sm" />, <see cref="RalvoVio.UI.Enums.Size.Md" />, <see cref="RalvoVio.UI.Enums.Size.Lg" />, or <see cref="RalvoVio.UI.Enums.Size.Xl" /> constants from RalvoVio.UI.Enums instead of string values.
    ///
    /// POSITION: Use string values "fixed", "relative", "static", or "sticky" to control positioning.
    /// </remarks>
    public class Sidebar : RalvoVio.UI.Components.Base.ComponentBase
    {
        /// <summary>
        /// SizeClasses and VariantClasses are read through the indexer, so a Size or Variant value
        /// without an entry throws KeyNotFoundException during render.
        /// </summary>
        private static readonly Dictionary<Size, string> SizeClasses = new()
        {
            { Size.Xs, "w-48" },
            { Size.Sm, "w-56" },
            { Size.Md, "w-64" },
            { Size.Lg, "w-72" },
            { Size.Xl, "w-80" },
        };

        private static readonly Dictionary<Variant, string> VariantClasses = new()
        {
            { Variant.Solid, "bg-white border-r border-neutral-200 dark:bg-neutral-800 dark:border-neutral-700" },
            { Variant.Outline, "bg-transparent border-r border-neutral-300 dark:border-neutral-600" },
            { Variant.Ghost, "bg-neutral-900 bg-opacity-5 dark:bg-neutral-800 dark:bg-opacity-50" },
        };

        /// <summary>
        /// Position is matched case-sensitively and exactly. Any string other than these four
        /// throws when Responsive is false, and "static" adds no class.
        /// </summary>
        private static readonly Dictionary<string, string> PositionClasses = new()
        {
            { "fixed", "fixed top-0 left-0 h-screen z-40" },
            { "sticky", "sticky top-0 h-screen" },
            { "relative", "relative" },
            { "static", "" },
        };

        /// <summary>
        /// Gets or sets the size of the sidebar.
        /// Uses constants from <see cref="RalvoVio.UI.Enums.Size"/>.
        /// </summary>
        [Parameter]
        public Size Size { get; set; } = Size.Md;

        /// <summary>
        /// Gets or sets the position of the sidebar.
        /// </summary>
        /// <remarks>
        /// Accepted values: "fixed", "relative", "static", "sticky"
        /// </remarks>
        [Parameter]
        public string Position { get; set; } = "static";

        /// <summary>
        /// Gets or sets the visual variant of the sidebar.
        /// </summary>
        [Parameter]
        public Variant Variant { get; set; }

        /// <summary>
        /// Gets or sets the header content of the sidebar.
        /// </summary>
        [Parameter]
        public RenderFragment? Header { get; set; }

        /// <summary>
        /// Gets or sets the body content of the sidebar.
        /// </summary>
        [Parameter]
        public RenderFragment? Body { get; set; }

        /// <summary>
        /// Gets or sets the footer content of the sidebar.
        /// </summary>
        [Parameter]
        public RenderFragment? Footer { get; set; }

        /// <summary>
        /// Gets or sets the child content of the sidebar.
        /// </summary>
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Gets or sets whether the sidebar is collapsible.
        /// </summary>
        [Parameter]
        public bool Collapsible { get; set; } = false;

        /// <summary>
        /// Gets or sets whether the toggle button is visible.
        /// </summary>
        [Parameter]
        public bool ShowToggleButton { get; set; } = true;

        /// <summary>
        /// Aggiunge un'ombra (elevation) alla sidebar per migliorare la profondità visiva.
        /// </summary>
        [Parameter]
        public bool Shadow { get; set; } = false;

        /// <summary>
        /// Gets or sets whether the sidebar should be responsive (hidden on mobile by default).
        /// </summary>
        [Parameter]
        public bool Responsive { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the sidebar is open (expanded). Use with <see cref="IsOpenChanged"/> for two-way binding.
        /// </summary>
        /// <example>
        /// <Sidebar Responsive="true" @bind-IsOpen="_isSidebarOpen" ... />
        /// </example>
        [Parameter]
        public bool IsOpen { get; set; } = true;

        /// <summary>
        /// Notifies when the sidebar open state changes. Used for two-way binding with <see cref="IsOpen"/>.
        /// </summary>
        [Parameter]
        public EventCallback<bool> IsOpenChanged { get; set; }

        /// <summary>
        /// Gets the computed CSS class for the mobile backdrop overlay.
        /// Visible only when sidebar is open on mobile and responsive mode is enabled.
        /// </summary>
        protected string OverlayClass =>
            new CssBuilder(
                    "fixed inset-0 bg-black bg-opacity-50 z-30 transition-opacity duration-200 ease-out motion-reduce:transition-none"
                )
                .AddClass("md:hidden")
                .Build();

        /// <summary>
        /// Gets the computed CSS class for the header container.
        /// When collapsible and closed, centers toggle button on desktop.
        /// </summary>
        protected string HeaderClass =>
            new CssBuilder(
                    "h-16 px-4 flex items-center justify-between gap-2 border-b border-neutral-200 dark:border-neutral-700 flex-shrink-0 transition-colors duration-200 ease-out motion-reduce:transition-none"
                )
                .AddClass("md:justify-center md:px-2", Collapsible && !IsOpen)
                .Build();

        /// <summary>
        /// Gets the computed CSS class for the header content wrapper.
        /// Hidden on desktop when collapsed to show only toggle button.
        /// </summary>
        protected string HeaderContentClass =>
            new CssBuilder("flex-1").AddClass("md:hidden", Collapsible && !IsOpen).Build();

        /// <summary>
        /// Gets the computed CSS class for the body section.
        /// Uses compact padding when sidebar is collapsed.
        /// </summary>
        protected string BodyClass =>
            new CssBuilder(
                    "flex-1 overflow-y-auto transition-colors duration-200 ease-out motion-reduce:transition-none"
                )
                .AddClass("p-4", IsOpen)
                .AddClass("md:p-2", Collapsible && !IsOpen)
                .Build();

        /// <summary>
        /// Gets the computed CSS class for the footer section.
        /// Footer is always visible but hidden if not needed to save space.
        /// </summary>
        protected string FooterClass =>
            new CssBuilder(
                    "px-4 py-3 flex items-center border-t border-neutral-200 dark:border-neutral-700 transition-colors duration-200 ease-out motion-reduce:transition-none"
                )
                .AddClass("justify-start", IsOpen)
                .AddClass("justify-center", !IsOpen)
                .Build();

        /// <summary>
        /// Gets the computed CSS class for the toggle button with explicit variant colors.
        /// </summary>
        protected string ToggleButtonClass
        {
            get
            {
                return new CssBuilder(
                    "relative z-50 flex items-center justify-center rounded-lg transition-colors border shrink-0 p-2 bg-neutral-100 hover:bg-neutral-200 dark:bg-neutral-700 dark:hover:bg-neutral-600 text-neutral-700 dark:text-neutral-200 border-neutral-200 dark:border-neutral-600"
                ).Build();
            }
        }

        /// <summary>
        /// Gets the computed CSS class for the toggle button icon.
        /// Static size for chevron arrow icon.
        /// </summary>
        protected string ToggleIconClass => "w-5 h-5";

        /// <summary>
        /// Costruisce gli attributi della sidebar.
        /// Separato da BuildRenderTree per evitare errori di lambda nel render tree.
        /// </summary>
        /// <returns>Dictionary contenente gli attributi della sidebar.</returns>
        private Dictionary<string, object> BuildSidebarAttributes()
        {
            // Variant has no default initializer, so it starts at the enum's default member, which
            // must be a key in VariantClasses.
            var cssBuilder = new CssBuilder("flex flex-col")
                .AddClass(VariantClasses[Variant])
                .AddClass("shadow-lg", Shadow)
                .AddClass("transition-all duration-300 ease-in-out");

            // With Responsive set, Position is ignored: below md the sidebar is a fixed drawer
            // that slides off-canvas, and from md up it is in normal flow.
            if (Responsive)
            {
                // Responsive behavior: fixed on mobile, flex on desktop
                cssBuilder.AddClass("fixed top-0 left-0 h-screen z-40");
                cssBuilder.AddClass(SizeClasses[Size]);

                // Mobile state management
                cssBuilder.AddClass(IsOpen ? "translate-x-0" : "-translate-x-full");

                // Desktop: static flow with responsive width on md and above
                cssBuilder.AddClass("md:static md:h-full md:translate-x-0 md:flex-shrink-0 md:flex-none");

                // Desktop collapse: width reduction when collapsed
                if (Collapsible && !IsOpen)
                {
                    // Collapsed width on md and up applies only when Collapsible is set. A
                    // non-collapsible sidebar with IsOpen false keeps full width on desktop.
                    cssBuilder.AddClass("md:w-20"); // 5rem = 80px, just around the button
                }
                else
                {
                    // These md widths repeat SizeClasses with the md prefix as literal strings,
                    // which the Tailwind class scanner needs to find them. Keep both tables in
                    // sync.
                    cssBuilder.AddClass(Size switch
                    {
                        Size.Xs => "md:w-48",
                        Size.Sm => "md:w-56",
                        Size.Md => "md:w-64",
                        Size.Lg => "md:w-72",
                        Size.Xl => "md:w-80",
                        _ => "md:w-64"
                    });
                }
            }
            else
            {
                // Non-responsive: apply static positioning classes
                cssBuilder.AddClass(PositionClasses[Position]);
                cssBuilder.AddClass(SizeClasses[Size]);
            }

            // Caller classes are added after the computed ones. Since the output is a class
            // string, which conflicting utility wins depends on CSS order, not on this order.
            cssBuilder.AddClass(Class);

            var attributes = new Dictionary<string, object>
            {
                { "class", cssBuilder.Build() }
            };

            if (AdditionalAttributes is not null)
            {
                // A caller "class" attribute replaces the computed class string entirely instead
                // of merging with it.
                foreach (var attr in AdditionalAttributes)
                    attributes[attr.Key] = attr.Value;
            }

            return attributes;
        }

        /// <summary>
        /// Toggles the sidebar open state.
        /// </summary>
        public async Task Toggle()
        {
            // IsOpen changes here as well, so the sidebar toggles even without a bound
            // IsOpenChanged.
            IsOpen = !IsOpen;
            await IsOpenChanged.InvokeAsync(IsOpen);
        }

        /// <summary>
        /// Closes the sidebar.
        /// </summary>
        public async Task Close()
        {
            IsOpen = false;
            await IsOpenChanged.InvokeAsync(false);
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Backdrop for mobile, closes the sidebar when clicked
            if (Responsive && IsOpen)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", OverlayClass);
                builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
                builder.CloseElement();
            }

            builder.OpenElement(3, "aside");
            builder.AddMultipleAttributes(4, BuildSidebarAttributes());

            // The header renders when there is header content or a toggle to show.
            // HeaderContentClass hides the content on desktop while collapsed.
            if (Header != null || (Collapsible && ShowToggleButton))
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", HeaderClass);

                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", HeaderContentClass);
                builder.AddContent(9, Header);
                builder.CloseElement();

                if (ShowToggleButton && Collapsible)
                {
                    builder.OpenElement(10, "button");
                    builder.AddAttribute(11, "type", "button");
                    builder.AddAttribute(12, "class", ToggleButtonClass);
                    builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Toggle));
                    builder.AddAttribute(14, "title", "Toggle Sidebar");

                    // When closed the icon is a right chevron that points toward expanding. When
                    // open it is a left chevron.
                    if (!IsOpen)
                    {
                        builder.OpenElement(15, "svg");
                        builder.AddAttribute(16, "class", ToggleIconClass);
                        builder.AddAttribute(17, "fill", "none");
                        builder.AddAttribute(18, "stroke", "currentColor");
                        builder.AddAttribute(19, "viewBox", "0 0 24 24");
                        builder.AddMarkupContent(20, "<path stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke-width=\"2\" d=\"M9 5l7 7-7 7\"></path>");
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(21, "svg");
                        builder.AddAttribute(22, "class", ToggleIconClass);
                        builder.AddAttribute(23, "fill", "none");
                        builder.AddAttribute(24, "stroke", "currentColor");
                        builder.AddAttribute(25, "viewBox", "0 0 24 24");
                        builder.AddMarkupContent(26, "<path stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke-width=\"2\" d=\"M15 19l-7-7 7-7\"></path>");
                        builder.CloseElement();
                    }

                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            // Child content (such as SidebarItem children) fills the body slot when no Body is
            // given.
            if ((Body ?? ChildContent) != null)
            {
                builder.OpenElement(27, "div");
                builder.AddAttribute(28, "class", BodyClass);
                builder.AddContent(29, Body ?? ChildContent);
                builder.CloseElement();
            }

            if (Footer != null)
            {
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", FooterClass);
                builder.AddContent(32, Footer);
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
