    using RalvoVio.UI.Builders;
    using RalvoVio.UI.Components.Base;
    using RalvoVio.UI.Enums;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Web;
    namespace RalvoVio.UI.Components.Sidebar;
    /// <summary>
    /// A sidebar navigation link with active state styling, re-rendering on location changes,
    /// and integrated icon/badge support. Designed for use in Sidebar component's navigation area.
    /// </summary>
    public class SidebarItem : RalvoVio.UI.Components.Base.ComponentBase
    {
        [Inject] private NavigationManager NavigationManager { get; set; } = default!;

        /// <summary>
        /// Gets or sets the navigation path (href) for the item.
        /// </summary>
        [Parameter] public string? Path { get; set; }

        /// <summary>
        /// Gets or sets the text label displayed for the item.
        /// </summary>
        [Parameter] public string? Label { get; set; }

        /// <summary>
        /// Gets or sets custom icon content via RenderFragment. Takes precedence over IconName.
        /// </summary>
        [Parameter] public RenderFragment? Icon { get; set; }

        /// <summary>
        /// Gets or sets the icon name. If both Icon and IconName are set, Icon takes precedence.
        /// </summary>
        [Parameter] public IconName? IconName { get; set; }

        /// <summary>
        /// Gets or sets badge content (e.g., notification count, status indicator) positioned on the right.
        /// </summary>
        [Parameter] public RenderFragment? Badge { get; set; }

        /// <summary>
        /// Gets or sets custom label content via RenderFragment. If both Label and ChildContent are set, Label takes precedence.
        /// </summary>
        [Parameter] public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Gets or sets whether this item represents the current active section.
        /// </summary>
        [Parameter] public bool Active { get; set; }

        /// <summary>
        /// Gets or sets whether the sidebar is expanded (false in collapsed tablet mode).
        /// </summary>
        [Parameter] public bool IsOpen { get; set; }

        /// <summary>
        /// Gets or sets whether to prevent default anchor navigation for custom click handling.
        /// </summary>
        [Parameter] public bool PreventDefault { get; set; }

        /// <summary>
        /// Active and inactive colour sets are exclusive because exactly one of Active and !Active
        /// holds. The caller's Class goes last, so its classes follow the built-in ones in the
        /// output.
        /// </summary>
        protected string ComputedClass => new CssBuilder(
                "flex items-center gap-3 rounded-lg transition-colors duration-150 ease-out motion-reduce:transition-none " +
                "w-full px-4 py-3 no-underline"
            )
            .AddClass("md:p-3 md:justify-center", !IsOpen)
            .AddClass("bg-primary-200 text-primary-800 dark:bg-primary-100 dark:text-primary-600", Active)
            .AddClass("text-neutral-700 dark:text-neutral-300 hover:bg-neutral-100 dark:hover:bg-neutral-700", !Active)
            .AddClass(Class)
            .Build();

        protected string IconClass => new CssBuilder("flex-shrink-0 inline-flex items-center justify-center w-5 h-5")
            .AddClass("md:w-6 md:h-6", !IsOpen)
            .Build();

        /// <summary>
        /// A collapsed sidebar hides the label from md up, leaving only the icon. Below md the
        /// label stays visible.
        /// </summary>
        protected string LabelClass => new CssBuilder("flex-1 whitespace-nowrap overflow-hidden text-ellipsis")
            .AddClass("md:hidden", !IsOpen)
            .Build();

        protected string BadgeClass => new CssBuilder(
                "flex-shrink-0 inline-flex items-center justify-center px-2 py-0.5 " +
                "text-xs font-medium rounded-full bg-primary-100 text-primary-700 " +
                "dark:bg-primary-900 dark:text-primary-300"
            )
            .AddClass("md:hidden", !IsOpen)
            .Build();

        protected override void OnInitialized()
        {
            // Subscribing lets every item redraw when the address changes, even if its parameters
            // stay the same. Dispose must detach this handler, or the manager keeps the component
            // alive and calls it after removal.
            NavigationManager.LocationChanged += OnLocationChanged;
        }

        private void OnLocationChanged(object? sender, LocationChangedEventArgs e)
        {
            // Only a redraw is requested here. Active comes from the parent, so this recomputes
            // the look from current parameters and does not derive Active from the new address.
            StateHasChanged();
        }

        public override void Dispose()
        {
            // This detaches the handler added in OnInitialized before the base cleanup runs, so no
            // location event reaches a disposed component.
            NavigationManager.LocationChanged -= OnLocationChanged;
            base.Dispose();
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "a");
            // A null Path is passed straight through as the href.
            __builder.AddAttribute(1, "href", Path);
            __builder.AddAttribute(2, "class", ComputedClass);
            __builder.AddEventPreventDefaultAttribute(3, "onclick", PreventDefault);

            // The icon wrapper is emitted only if there is something to put in it, so an item with
            // neither Icon nor IconName has no empty slot.
            if (Icon != null || IconName.HasValue)
            {
                __builder.OpenElement(4, "span");
                __builder.AddAttribute(5, "class", IconClass);
                // A custom Icon fragment wins over IconName when both are set.
                if (Icon != null)
                {
                    __builder.AddContent(6, Icon);
                }
                else if (IconName.HasValue)
                {
                    // The component's full namespace is used because the Icon parameter on this
                    // class has the same name.
                    __builder.OpenComponent<global::RalvoVio.UI.Components.Icon.Icon>(7);
                    __builder.AddComponentParameter(8, "Name", IconName.Value);
                    __builder.AddComponentParameter(9, "Size", Size.Md);
                    __builder.CloseComponent();
                }
                __builder.CloseElement();
            }

            // Label wins over ChildContent when both are set. With neither, no label span is
            // rendered.
            if (Label != null || ChildContent != null)
            {
                __builder.OpenElement(10, "span");
                __builder.AddAttribute(11, "class", LabelClass);
                if (Label != null)
                {
                    __builder.AddContent(12, Label);
                }
                else
                {
                    __builder.AddContent(13, ChildContent);
                }
                __builder.CloseElement();
            }

            if (Badge != null)
            {
                __builder.OpenElement(14, "span");
                __builder.AddAttribute(15, "class", BadgeClass);
                __builder.AddContent(16, Badge);
                __builder.CloseElement();
            }

            __builder.CloseElement();
        }
    }
