using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using CssBuilder = RalvoVio.UI.Builders.CssBuilder;
using ComponentBase = RalvoVio.UI.Components.Base.ComponentBase;
using RalvoVio.UI.Constants;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace RalvoVio.UI.Components.Card
{
    /// <summary>
    /// A flexible card container component with support for headers, bodies, and footers.
    /// Supports multiple shadow levels, rounded corners, and optional click handlers.
    /// </summary>
    public class Card : ComponentBase
    {
        /// <summary>
        /// Shadow level classes
        /// </summary>
        private static readonly Dictionary<Shadow, string> ShadowClasses = new()
        {
            [Shadow.None] = "shadow-none",
            [Shadow.Sm] = "shadow-sm dark:shadow-neutral-900",
            [Shadow.Md] = "shadow-md dark:shadow-neutral-900",
            [Shadow.Lg] = "shadow-lg dark:shadow-neutral-900",
            [Shadow.Xl] = "shadow-xl dark:shadow-neutral-900",
            [Shadow.Xxl] = "shadow-2xl dark:shadow-neutral-900"
        };

        /// <summary>
        /// Gets or sets the rounded style.
        /// </summary>
        [Parameter]
        public Rounded Rounded { get; set; } = Rounded.Lg;

        /// <summary>
        /// Gets or sets the card variant style.
        /// </summary>
        [Parameter]
        public Variant Variant { get; set; } = Variant.Outline;

        /// <summary>
        /// Padding classes come from CommonStyles so card sections share one size-to-class mapping.
        /// A Size with no entry adds no padding class.
        /// </summary>
        private static Dictionary<Size, string> PaddingClasses => CommonStyles.PaddingClasses;

        /// <summary>
        /// Gets or sets the card content (used in default slot).
        /// </summary>
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Gets or sets the header content.
        /// </summary>
        [Parameter]
        public RenderFragment? Header { get; set; }

        /// <summary>
        /// Gets or sets the body content.
        /// </summary>
        [Parameter]
        public RenderFragment? Body { get; set; }

        /// <summary>
        /// Gets or sets the footer content.
        /// </summary>
        [Parameter]
        public RenderFragment? Footer { get; set; }

        /// <summary>
        /// Gets or sets the shadow level.
        /// </summary>
        [Parameter]
        public Shadow Shadow { get; set; }

        /// <summary>
        /// Gets or sets the padding size.
        /// </summary>
        [Parameter]
        public Size Padding { get; set; }

        /// <summary>
        /// Gets or sets whether the card is full width.
        /// </summary>
        [Parameter]
        public bool FullWidth { get; set; }

        /// <summary>
        /// Gets or sets whether the card has a hover effect (shadow increase).
        /// </summary>
        [Parameter]
        public bool Hoverable { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the card is clickable.
        /// </summary>
        [Parameter]
        public bool Clickable { get; set; }

        /// <summary>
        /// Gets or sets whether the card has a border.
        /// </summary>
        [Parameter]
        public bool Bordered { get; set; }

        /// <summary>
        /// Gets or sets the header CSS class.
        /// </summary>
        [Parameter]
        public string? HeaderClass { get; set; }

        /// <summary>
        /// Gets or sets the body CSS class.
        /// </summary>
        [Parameter]
        public string? BodyClass { get; set; }

        /// <summary>
        /// Gets or sets the footer CSS class.
        /// </summary>
        [Parameter]
        public string? FooterClass { get; set; }

        /// <summary>
        /// Gets the computed CSS classes for the card.
        /// </summary>
        protected string ComputedClass
        {
            get
            {
                // Outline and Bordered add the same border classes, so setting both just repeats
                // them.
                var classBuilder = new CssBuilder()
                    .AddClass("transition-all duration-150")

                    // Full width
                    .AddClass("w-full", FullWidth)

                    // Padding
                    .AddClass(PaddingClasses.GetValueOrDefault(Padding))

                    // Variants
                    .AddClass("border border-neutral-200 dark:border-neutral-700", Variant == Variant.Outline)
                    .AddClass("bg-neutral-100 dark:bg-neutral-800", Variant == Variant.Solid)


                    // Shadow
                    .AddClass(ShadowClasses.GetValueOrDefault(Shadow))

                    .AddClass("border border-neutral-200 dark:border-neutral-700", Bordered)

                    // Hoverable
                    .AddClass("hover:shadow-lg hover:scale-105", Hoverable);

                // Rounded corners
                switch (Rounded)
                {
                    case Rounded.None: classBuilder.AddClass("rounded-none"); break;
                    // Card maps Sm to "rounded-sm" while Checkbox maps Sm to "rounded"; the two
                    // enums do not share a mapping.
                    case Rounded.Sm: classBuilder.AddClass("rounded-sm"); break;
                    case Rounded.Md: classBuilder.AddClass("rounded-md"); break;
                    case Rounded.Lg: classBuilder.AddClass("rounded-lg"); break;
                    case Rounded.Xl: classBuilder.AddClass("rounded-xl"); break;
                    case Rounded.Full: classBuilder.AddClass("rounded-full"); break;
                }

                // Clickable
                classBuilder
                    .AddClass("cursor-pointer", Clickable)

                    // Disabled
                    .AddClass("opacity-50 pointer-events-none", Disabled);

                // The caller's Class comes last, so its classes follow the built-in ones.
                classBuilder.AddClass(Class);

                return classBuilder.Build();
            }
        }

        /// <summary>
        /// Gets the computed CSS classes for the header section.
        /// </summary>
        protected string HeaderComputedClass
        {
            get
            {
                return new CssBuilder()
                    .AddClass("border-b border-neutral-200 dark:border-neutral-700")
                    .AddClass("font-semibold text-neutral-900 dark:text-neutral-100")
                    .AddClass(PaddingClasses.GetValueOrDefault(Padding))
                    .AddClass(HeaderClass)
                    .Build();
            }
        }

        /// <summary>
        /// Gets the computed CSS classes for the body section.
        /// </summary>
        protected string BodyComputedClass
        {
            get
            {
                return new CssBuilder()
                    .AddClass("text-neutral-700 dark:text-neutral-300")
                    .AddClass(PaddingClasses.GetValueOrDefault(Padding))
                    .AddClass(BodyClass)
                    .Build();
            }
        }

        /// <summary>
        /// Gets the computed CSS classes for the footer section.
        /// </summary>
        protected string FooterComputedClass
        {
            get
            {
                // A top border separates the footer from the body, as in CardFooter.
                return new CssBuilder()
                    .AddClass("border-t border-neutral-200 dark:border-neutral-700")
                    .AddClass("text-neutral-600 dark:text-neutral-400 text-sm")
                    .AddClass(PaddingClasses.GetValueOrDefault(Padding))
                    .AddClass(FooterClass)
                    .Build();
            }
        }

        /// <summary>
        /// Determines if the card uses header/body/footer structure.
        /// </summary>
        protected bool HasSections => Header != null || Body != null || Footer != null;

        /// <summary>
        /// Builds the combined attributes for the card element.
        /// </summary>
        protected Dictionary<string, object?> BuildCardAttributes()
        {
            var attributes = new Dictionary<string, object?>
            {
                ["class"] = ComputedClass
            };

            // Add ID if specified
            if (!string.IsNullOrWhiteSpace(Id))
            {
                attributes["id"] = Id;
            }

            // Add clickable semantics if applicable
            if (Clickable && OnClick.HasDelegate)
            {
                // role=button is only added when the card is clickable and a handler exists, so a
                // card without a listener is not announced as a button.
                attributes["role"] = "button";
            }

            // Add ARIA attributes
            foreach (var (key, value) in BuildAriaAttributes())
            {
                // ARIA entries overwrite any class, id or role keys set above that share the same
                // key.
                attributes[key] = value;
            }

            // MergeAttributes runs last, so it can combine or replace the keys built above.
            return MergeAttributes(attributes);
        }

        /// <summary>
        /// Builds the card component's render tree
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");

            __builder.AddMultipleAttributes(1, BuildCardAttributes());

            // Event handlers - cannot be merged via MergeAttributes
            __builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClickAsync));

            // The mouse enter and leave handlers are attached on every render, even when no hover
            // logic is in use.
            __builder.AddAttribute(3, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseEnter));
            __builder.AddAttribute(4, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseLeave));

            // Render card content
            if (HasSections)
            {
                // Header section
                if (Header != null)
                {
                    __builder.OpenElement(5, "div");
                    __builder.AddAttribute(6, "class", HeaderComputedClass);
                    __builder.AddContent(7, Header);
                    __builder.CloseElement();
                }

                // Body section
                if (Body != null)
                {
                    __builder.OpenElement(8, "div");
                    __builder.AddAttribute(9, "class", BodyComputedClass);
                    __builder.AddContent(10, Body);
                    __builder.CloseElement();
                }

                // Footer section
                if (Footer != null)
                {
                    __builder.OpenElement(11, "div");
                    __builder.AddAttribute(12, "class", FooterComputedClass);
                    __builder.AddContent(13, Footer);
                    __builder.CloseElement();
                }
            }
            else
            {
                // Default child content
                __builder.AddContent(14, ChildContent);
            }

            __builder.CloseElement();
        }
    }
}
