using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using CssBuilder = RalvoVio.UI.Builders.CssBuilder;

namespace RalvoVio.UI.Components.Checkbox
{
    /// <summary>
    /// A checkbox input component with customizable styling
    /// </summary>
    public class Checkbox : InputComponentBase<bool>
    {
        /// <summary>
        /// Gets or sets whether the checkbox is in an indeterminate state
        /// </summary>
        [Parameter]
        public bool? Indeterminate { get; set; } = null;

        /// <summary>
        /// Gets or sets the shadow size
        /// </summary>
        [Parameter]
        public Shadow? Shadow { get; set; }

        /// <summary>
        /// Gets or sets additional label content
        /// </summary>
        [Parameter]
        public RenderFragment? LabelContent { get; set; }

        /// <summary>
        /// Gets or sets whether to show the label
        /// </summary>
        [Parameter]
        public bool ShowLabel { get; set; } = true;

        /// <summary>
        /// Gets or sets the size of the checkbox
        /// </summary>
        [Parameter]
        public Size Size { get; set; } = Size.Md;

        /// <summary>
        /// Gets or sets the border radius
        /// </summary>
        [Parameter]
        public Rounded Rounded { get; set; } = Rounded.Sm;

        /// <summary>
        /// Gets or sets the color when checked
        /// </summary>
        [Parameter]
        public Color Color { get; set; } = Color.Primary;

        /// <summary>
        /// Gets or sets the checked state of the checkbox (synonym for Value)
        /// This allows for explicit display control without two-way binding
        /// </summary>
        [Parameter]
        public bool? Checked { get; set; }

        /// <summary>
        /// Gets the display value - uses Checked if set, otherwise uses CurrentValue
        /// </summary>
        protected bool DisplayValue => Checked ?? CurrentValue;

        /// <summary>
        /// Determines if this is a display-only checkbox (when Checked is set)
        /// </summary>
        protected bool IsDisplayOnly => Checked.HasValue;

        /// <summary>
        /// Helper class to hold the checkbox value for expression creation
        /// </summary>
        private class CheckboxValueWrapper
        {
            /// <summary>
            /// Holds the value that the synthetic ValueExpression reads, so the expression points
            /// at a member that outlives a single parameter set.
            /// </summary>
            public bool Value { get; set; }
        }

        /// <summary>
        /// Created once on the first Checked update and then reused, so each later update only
        /// rewrites its Value.
        /// </summary>
        private CheckboxValueWrapper? _valueWrapper;

        /// <summary>
        /// Parses a string value into a boolean
        /// </summary>
        protected override bool TryParseValueFromString(string? value, out bool result, out string? validationErrorMessage)
        {
            // bool.TryParse accepts "true" or "false" in any letter case, with surrounding
            // whitespace allowed; null, empty or any other text falls through to the failure
            // branch.
            if (bool.TryParse(value, out result))
            {
                // An empty message marks success; callers should not read it as an error.
                validationErrorMessage = string.Empty;
                return true;
            }
            // The out result is reset to false on failure, so a value that fails to parse never
            // leaves a checked state behind.
            result = false;
            validationErrorMessage = "Invalid boolean value.";
            return false;
        }

        /// <summary>
        /// Computed CSS classes for the container wrapper
        /// </summary>
        protected string ComputedContainerClass
        {
            get
            {
                // The cursor classes are mutually exclusive: Disabled wins over ReadOnly, and
                // ReadOnly wins over display-only. For example, Disabled plus ReadOnly gives only
                // "cursor-not-allowed opacity-50".
                var classBuilder = new CssBuilder()
                    .AddClass("inline-flex items-center gap-2")
                    .AddClass("cursor-pointer", !Disabled && !ReadOnly && !IsDisplayOnly)
                    .AddClass("cursor-not-allowed opacity-50", Disabled)
                    .AddClass("cursor-default", ReadOnly && !Disabled)
                    .AddClass("cursor-default", IsDisplayOnly && !Disabled && !ReadOnly)
                    .AddClass(Width, !string.IsNullOrEmpty(Width));

                // The validation border goes on the container and again on the box in the ReadOnly
                // and interactive branches; a disabled box gets it only here.
                classBuilder.AddClass(GetValidationBorderClasses());
                // The caller's Class is added last, so its classes follow the built-in ones in the
                // output string.
                classBuilder.AddClass(Class);

                return classBuilder.Build();
            }
        }

        /// <summary>
        /// Size-based classes
        /// </summary>
        private static readonly Dictionary<Size, string> SizeClasses = new()
        {
            [Size.Xs] = "h-4 w-4",
            [Size.Sm] = "h-5 w-5",
            [Size.Md] = "h-6 w-6",
            [Size.Lg] = "h-7 w-7",
            [Size.Xl] = "h-8 w-8"
        };

        /// <summary>
        /// Checkmark size classes
        /// </summary>
        private static readonly Dictionary<Size, string> CheckmarkSizeClasses = new()
        {
            [Size.Xs] = "w-2.5 h-2.5",
            [Size.Sm] = "w-3 h-3",
            [Size.Md] = "w-3.5 h-3.5",
            [Size.Lg] = "w-4 h-4",
            [Size.Xl] = "w-5 h-5"
        };

        /// <summary>
        /// Color-based classes for checked state
        /// </summary>
        private static readonly Dictionary<Color, string> ColorClasses = new()
        {
            [Color.Default] = "bg-neutral-600 border-neutral-600",
            [Color.Primary] = "bg-primary-600 border-primary-600",
            [Color.Secondary] = "bg-neutral-600 border-neutral-600",
            [Color.Success] = "bg-success-600 border-success-600",
            [Color.Warning] = "bg-warning-500 border-warning-500",
            [Color.Danger] = "bg-error-600 border-error-600",
            [Color.Info] = "bg-info-600 border-info-600"
        };

        /// <summary>
        /// Color-based hover classes for checked state
        /// </summary>
        private static readonly Dictionary<Color, string> ColorHoverClasses = new()
        {
            [Color.Default] = "hover:bg-neutral-700 hover:border-neutral-700",
            [Color.Primary] = "hover:bg-primary-700 hover:border-primary-700",
            [Color.Secondary] = "hover:bg-neutral-700 hover:border-neutral-700",
            [Color.Success] = "hover:bg-success-700 hover:border-success-700",
            [Color.Warning] = "hover:bg-warning-600 hover:border-warning-600",
            [Color.Danger] = "hover:bg-error-700 hover:border-error-700",
            [Color.Info] = "hover:bg-info-700 hover:border-info-700"
        };

        /// <summary>
        /// Color-based focus ring classes
        /// </summary>
        private static readonly Dictionary<Color, string> ColorFocusClasses = new()
        {
            [Color.Default] = "focus:ring-neutral-500",
            [Color.Primary] = "focus:ring-primary-500",
            [Color.Secondary] = "focus:ring-neutral-500",
            [Color.Success] = "focus:ring-success-500",
            [Color.Warning] = "focus:ring-warning-500",
            [Color.Danger] = "focus:ring-error-500",
            [Color.Info] = "focus:ring-info-500"
        };

        /// <summary>
        /// Computed CSS classes for the checkbox element
        /// </summary>
        protected string ComputedCheckboxClass
        {
            get
            {
                // A Size with no entry in SizeClasses yields null from GetValueOrDefault, so the
                // box gets no height or width class.
                var classBuilder = new CssBuilder()
                    .AddClass("flex items-center justify-center flex-shrink-0 border-2")
                    .AddClass("transition-all duration-150")
                    .AddClass(SizeClasses.GetValueOrDefault(Size));

                // Border radius
                switch (Rounded)
                {
                    // The Sm case maps to plain "rounded", not "rounded-sm". Any Rounded value not
                    // listed adds no radius class.
                    case Rounded.None: classBuilder.AddClass("rounded-none"); break;
                    case Rounded.Sm: classBuilder.AddClass("rounded"); break;
                    case Rounded.Md: classBuilder.AddClass("rounded-md"); break;
                    case Rounded.Lg: classBuilder.AddClass("rounded-lg"); break;
                    case Rounded.Xl: classBuilder.AddClass("rounded-xl"); break;
                    case Rounded.Full: classBuilder.AddClass("rounded-full"); break;
                }

                // Shadow
                if (Shadow.HasValue && Shadow.Value != Enums.Shadow.None)
                {
                    // The enum name becomes the class suffix, for example Shadow.Lg gives
                    // "shadow-lg", so enum names must match shadow class names.
                    classBuilder.AddClass($"shadow-{Shadow.Value.ToString().ToLower()}");
                }

                // Disabled state
                if (Disabled)
                {
                    classBuilder.AddClass("opacity-50");
                    // Indeterminate counts as filled here, so a disabled indeterminate box gets
                    // the grey filled look even when its value is false.
                    if (DisplayValue || Indeterminate == true)
                    {
                        classBuilder.AddClass("bg-neutral-300 dark:bg-neutral-700 border-neutral-300 dark:border-neutral-700");
                    }
                    else
                    {
                        classBuilder.AddClass("bg-white dark:bg-neutral-900 border-neutral-300 dark:border-neutral-700");
                    }
                }
                else if (ReadOnly)
                {
                    classBuilder.AddClass("cursor-default");
                    if (DisplayValue || Indeterminate == true)
                    {
                        // ReadOnly keeps the colour fill but adds no hover or focus classes, so it
                        // still looks checked without looking interactive.
                        classBuilder.AddClass(ColorClasses.GetValueOrDefault(Color));
                    }
                    else
                    {
                        classBuilder.AddClass("bg-white dark:bg-neutral-900 border-neutral-300 dark:border-neutral-700");
                    }
                    classBuilder.AddClass(GetValidationBorderClasses());
                }
                else
                {
                    classBuilder.AddClass("cursor-pointer");
                    // Focus styling is only added in the interactive branch, which matches
                    // tabindex 0 in BuildCheckboxAttributes.
                    classBuilder.AddClass("focus:outline-none focus:ring-1 focus:ring-offset-0");
                    classBuilder.AddClass(ColorFocusClasses.GetValueOrDefault(Color));

                    if (DisplayValue || Indeterminate == true)
                    {
                        classBuilder.AddClass(ColorClasses.GetValueOrDefault(Color));
                        classBuilder.AddClass(ColorHoverClasses.GetValueOrDefault(Color));
                    }
                    else
                    {
                        classBuilder.AddClass("bg-white dark:bg-neutral-900 border-neutral-300 dark:border-neutral-700");
                        classBuilder.AddClass("hover:border-neutral-400 dark:hover:border-neutral-600");
                    }
                    classBuilder.AddClass(GetValidationBorderClasses());
                }

                return classBuilder.Build();
            }
        }

        /// <summary>
        /// Computed CSS classes for the label
        /// </summary>
        protected string ComputedLabelClass
        {
            get
            {
                var classBuilder = new CssBuilder()
                    .AddClass("text-sm font-medium text-neutral-700 dark:text-neutral-300")
                    .AddClass("select-none");

                // The label cursor ignores IsDisplayOnly, so a display-only label still gets
                // "cursor-pointer" even though clicks are ignored.
                if (Disabled)
                {
                    classBuilder.AddClass("cursor-not-allowed");
                }
                else if (ReadOnly)
                {
                    classBuilder.AddClass("cursor-default");
                }
                else
                {
                    classBuilder.AddClass("cursor-pointer");
                }

                return classBuilder.Build();
            }
        }

        /// <summary>
        /// Computed CSS classes for the checkmark icon
        /// </summary>
        protected string ComputedCheckmarkClass
        {
            get
            {
                return new CssBuilder()
                    .AddClass("text-white transition-transform duration-150")
                    .AddClass(CheckmarkSizeClasses.GetValueOrDefault(Size))
                    .Build();
            }
        }

        /// <summary>
        /// Sets parameters and creates a synthetic ValueExpression when Checked is used without ValueExpression
        /// This allows developers to use Checked for explicit UI state without creating ValueExpression boilerplate
        /// </summary>
        public override Task SetParametersAsync(ParameterView parameters)
        {
            // Check if Checked parameter is being set and ValueExpression isn't provided
            if (parameters.TryGetValue<bool?>(nameof(Checked), out var checkedValue) &&
                checkedValue.HasValue)
            {
                // Apply parameters normally first
                parameters.SetParameterProperties(this);

                // If Checked is set but ValueExpression isn't, create a synthetic one
                if (ValueExpression == null)
                {
                    // Use a wrapper object to hold the value, allowing us to create a captured expression
                    if (_valueWrapper == null)
                    {
                        _valueWrapper = new CheckboxValueWrapper();
                    }

                    // Update wrapper value to match Checked value
                    _valueWrapper.Value = checkedValue.Value;
                    // Value is kept equal to Checked so that CurrentValue and DisplayValue agree
                    // while the checkbox is display-only.
                    Value = checkedValue.Value;

                    // Create expression that reads from wrapper object
                    ValueExpression = () => _valueWrapper.Value;
                    // This no-op callback satisfies the binding contract; the parent owns the
                    // state through Checked, so a change raised here is dropped.
                    ValueChanged = EventCallback.Factory.Create<bool>(this, _ =>
                    {
                        // When used with Checked, changes are handled by the parent's state
                        // so this callback doesn't need to do anything
                        return;
                    });
                }

                // Call base with empty parameters since we've already applied everything
                return base.SetParametersAsync(ParameterView.Empty);
            }

            // Not using Checked, call base normally
            return base.SetParametersAsync(parameters);
        }

        /// <summary>
        /// Toggles the checkbox value
        /// </summary>
        protected async Task HandleClick(MouseEventArgs args)
        {
            if (Disabled || ReadOnly || IsDisplayOnly)
            {
                return;
            }

            // The toggle is based on CurrentValue rather than DisplayValue; the early return above
            // guarantees Checked is unset at this point.
            var newValue = !CurrentValue;
            await HandleValueChangeAsync(newValue);
        }

        /// <summary>
        /// Builds checkbox-specific ARIA attributes and data attributes
        /// </summary>
        protected Dictionary<string, object?> BuildCheckboxAttributes()
        {
            // aria-checked is "mixed", "true" or "false". bool.ToString gives "True" or "False",
            // so it is lowercased to fit ARIA values.
            var attributes = new Dictionary<string, object?>
            {
                ["role"] = "checkbox",
                ["aria-checked"] = Indeterminate == true ? "mixed" : DisplayValue.ToString().ToLower(),
                ["tabindex"] = Disabled || ReadOnly || IsDisplayOnly ? -1 : 0
            };

            if (!string.IsNullOrWhiteSpace(InputId))
            {
                attributes["id"] = InputId;
            }

            if (!string.IsNullOrWhiteSpace(AriaLabel))
            {
                attributes["aria-label"] = AriaLabel;
            }

            // Read-only and display-only states are also announced as aria-disabled, which matches
            // their -1 tabindex.
            if (Disabled || ReadOnly || IsDisplayOnly)
            {
                attributes["aria-disabled"] = "true";
            }

            // aria-invalid is only set once the validation state is meant to be shown, so
            // untouched fields are not announced as invalid.
            if (IsInvalid && ShouldShowValidationState)
            {
                attributes["aria-invalid"] = "true";
            }

            if (Required)
            {
                attributes["aria-required"] = "true";
            }

            return attributes;
        }

        /// <summary>
        /// Builds the render tree for the checkbox
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Sequence numbers must stay fixed constants per call site so the diff can match
            // frames between renders; do not compute or reuse them.
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "relative");

            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", ComputedContainerClass);
            // The click handler is attached to the whole container, so clicking the label also
            // toggles the box.
            __builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClick));
            // Attributes from BuildCheckboxAttributes come after class and onclick; a key that
            // repeats one of these would take over.
            __builder.AddMultipleAttributes(5, BuildCheckboxAttributes());
            __builder.AddAttribute(6, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, e => OnFocus.InvokeAsync(e)));
            __builder.AddAttribute(7, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, e => OnBlur.InvokeAsync(e)));

            // Checkbox visual element
            __builder.OpenElement(8, "div");
            __builder.AddAttribute(9, "class", ComputedCheckboxClass);

            // Checkmark or indeterminate icon
            if (Indeterminate == true)
            {
                // Indeterminate is checked before DisplayValue, so the dash icon replaces the
                // checkmark even when the value is true.
                __builder.OpenElement(10, "svg");
                __builder.AddAttribute(11, "class", ComputedCheckmarkClass);
                __builder.AddAttribute(12, "viewBox", "0 0 16 16");
                __builder.AddAttribute(13, "fill", "none");
                __builder.AddAttribute(14, "stroke", "currentColor");
                __builder.AddAttribute(15, "stroke-width", "2");
                __builder.AddAttribute(16, "stroke-linecap", "round");
                __builder.AddMarkupContent(17, "<line x1=\"4\" y1=\"8\" x2=\"12\" y2=\"8\"></line>");
                __builder.CloseElement();
            }
            else if (DisplayValue)
            {
                __builder.OpenElement(18, "svg");
                __builder.AddAttribute(19, "class", ComputedCheckmarkClass);
                __builder.AddAttribute(20, "viewBox", "0 0 16 16");
                __builder.AddAttribute(21, "fill", "none");
                __builder.AddAttribute(22, "stroke", "currentColor");
                __builder.AddAttribute(23, "stroke-width", "2.5");
                __builder.AddAttribute(24, "stroke-linecap", "round");
                __builder.AddAttribute(25, "stroke-linejoin", "round");
                __builder.AddMarkupContent(26, "<polyline points=\"3,8 6,11 13,4\"></polyline>");
                __builder.CloseElement();
            }

            __builder.CloseElement(); // checkbox div

            // Label
            if ((ShowLabel && !string.IsNullOrWhiteSpace(Label)) || LabelContent != null)
            {
                __builder.OpenElement(27, "div");
                __builder.AddAttribute(28, "class", ComputedLabelClass);

                if (LabelContent != null)
                {
                    __builder.AddContent(29, LabelContent);
                }
                else
                {
                    __builder.OpenElement(30, "span");
                    __builder.AddContent(31, Label);
                    __builder.CloseElement();

                    // The required asterisk only appears with the plain text label, never with
                    // custom LabelContent.
                    if (Required)
                    {
                        __builder.AddMarkupContent(32, "<span class=\"text-error-600 ml-0.5\">*</span>");
                    }
                }

                __builder.CloseElement(); // label div
            }

            __builder.CloseElement(); // container div
            __builder.CloseElement(); // wrapper div
        }
    }
}
