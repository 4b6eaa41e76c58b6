using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Components.Form;
using RalvoVio.UI.Components.Icon;
using RalvoVio.UI.Constants;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;

namespace RalvoVio.UI.Components.Input;

/// <summary>
/// Text input component with support for controlled and uncontrolled modes, validation, icons, and clear button.
/// This is the recommended input for form integration with dynamic labels and validation display.
/// </summary>
public class TextInput : InputComponentBase<string>
{
    /// <summary>
    /// Backs the ValueExpression built in SetParametersAsync when the caller supplies none; it is
    /// created once and then reused across renders, so that expression always reads the same
    /// object.
    /// </summary>
    private TextInputValueWrapper? _valueWrapper;

    protected ElementReference _inputRef { get; set; }

    /// <summary>Input size (Sm, Md, Lg)</summary>
    [Parameter]
    public Size Size { get; set; } = Size.Md;

    /// <summary>Border radius (None, Sm, Md, Lg, Full)</summary>
    [Parameter]
    public Rounded Rounded { get; set; } = Rounded.Md;

    /// <summary>Variant style for the input</summary>
    [Parameter]
    public Variant Variant { get; set; }

    /// <summary>Shadow effect on hover</summary>
    [Parameter]
    public Shadow? Shadow { get; set; }

    /// <summary>Input type (text, email, password, etc.)</summary>
    [Parameter]
    public string InputType { get; set; } = "text";

    /// <summary>Maximum text length</summary>
    [Parameter]
    public int? MaxLength { get; set; }

    /// <summary>Minimum text length</summary>
    [Parameter]
    public int? MinLength { get; set; }

    /// <summary>Pattern for input validation (regex)</summary>
    [Parameter]
    public string? Pattern { get; set; }

    /// <summary>Autocomplete attribute</summary>
    [Parameter]
    public string? Autocomplete { get; set; }

    /// <summary>Icon at the start (left side)</summary>
    [Parameter]
    public RenderFragment? IconStart { get; set; }

    /// <summary>Icon name at the start (alternative to IconStart)</summary>
    [Parameter]
    public IconName? IconStartName { get; set; }

    /// <summary>Icon at the end (right side)</summary>
    [Parameter]
    public RenderFragment? IconEnd { get; set; }

    /// <summary>Icon name at the end (alternative to IconEnd)</summary>
    [Parameter]
    public IconName? IconEndName { get; set; }

    /// <summary>Valid state icon (shows when valid and ValidationEnabled is true)</summary>
    [Parameter]
    public RenderFragment? ValidIcon { get; set; }

    /// <summary>Valid icon name (alternative to ValidIcon)</summary>
    [Parameter]
    public IconName? ValidIconName { get; set; }

    /// <summary>Invalid state icon (shows when invalid and ValidationEnabled is true)</summary>
    [Parameter]
    public RenderFragment? InvalidIcon { get; set; }

    /// <summary>Invalid icon name (alternative to InvalidIcon)</summary>
    [Parameter]
    public IconName? InvalidIconName { get; set; }

    /// <summary>Whether to show the clear button when input has value</summary>
    [Parameter]
    public bool ShowClearButton { get; set; }

    /// <summary>
    /// Overrides the input value displayed. If set, it updates the value based in this string.
    /// </summary>
    [Parameter]
    public string? Text { get; set; }

    protected string DisplayValue => string.IsNullOrEmpty(Text) ? CurrentValue : Text;

    /// <summary>
    /// Sets component parameters and handles required wrapper initialization for proper parameter setting.
    /// </summary>
    public override async Task SetParametersAsync(ParameterView parameters)
    {
        // Check if ValueExpression/ValueChanged are being provided
        // If so, use them directly (EditForm mode)
        // Otherwise, create the wrapper automatically (uncontrolled mode)
        bool hasValueExpression = parameters.TryGetValue<Expression<Func<string>>>(nameof(ValueExpression), out _);
        // Only whether ValueChanged was passed matters here; after SetParameterProperties the
        // property holds the caller's callback, and that is what gets wrapped.
        bool hasValueChanged = parameters.TryGetValue<EventCallback<string>>(nameof(ValueChanged), out _);

        // With no ValueExpression, a bound caller (Value plus ValueChanged) and a standalone one
        // both take this branch, because the base input needs an expression to name the field.
        if (!hasValueExpression)
        {
            // Set other parameters first
            parameters.SetParameterProperties(this);

            // Create wrapper if it doesn't exist
            if (_valueWrapper == null)
            {
                // It is created only once, so the lambda given to ValueExpression keeps pointing
                // at the same wrapper between renders.
                _valueWrapper = new TextInputValueWrapper();
            }

            // Set wrapper to parameter Value (may be empty string)
            _valueWrapper.Value = Value;

            // Set ValueExpression to use wrapper's Value property
            ValueExpression = () => _valueWrapper.Value;

            // Wrap ValueChanged to also update wrapper
            if (hasValueChanged)
            {
                // Captured before ValueChanged is replaced, since the lambda below would otherwise
                // call itself.
                var original = ValueChanged;
                // The wrapper is updated before the caller's callback runs, so anything reading
                // ValueExpression during that callback already sees the new text.
                ValueChanged = EventCallback.Factory.Create<string>(this, async (newValue) =>
                {
                    // Update wrapper FIRST so ValueExpression returns correct value
                    if (_valueWrapper != null)
                    {
                        _valueWrapper.Value = newValue;
                    }
                    // Update Value
                    Value = newValue;
                    // Then call original callback
                    if (original.HasDelegate)
                    {
                        await original.InvokeAsync(newValue);
                    }
                });
            }
            else
            {
                // Standalone use: with no outside callback, the new text lives only in the wrapper
                // and in Value.
                ValueChanged = EventCallback.Factory.Create<string>(this, (newValue) =>
                {
                    // Update wrapper FIRST so ValueExpression returns correct value
                    if (_valueWrapper != null)
                    {
                        _valueWrapper.Value = newValue;
                    }
                    // Then update Value
                    Value = newValue;
                });
            }

            // Now set parameters with updated ValueExpression (empty because we're setting properties directly)
            await base.SetParametersAsync(ParameterView.Empty);
        }
        else
        {
            // ValueExpression is provided, use it directly (EditForm mode)
            await base.SetParametersAsync(parameters);
        }
    }

    /// <summary>
    /// Parses a string value and converts it to a string (identity function) with no validation.
    /// </summary>
    protected override bool TryParseValueFromString(string value, out string result, out string validationErrorMessage)
    {
        // The value is a string, so parsing always succeeds and never reports an error.
        result = value;
        validationErrorMessage = string.Empty;
        return true;
    }

    #region CSS Classes

    /// <summary>
    /// Builds the CSS classes for the outer container including width and custom classes.
    /// </summary>
    protected override string BuildContainerClass()
    {
        return new CssBuilder()
            .AddClass("relative")
            .AddClass(Width)
            .AddClass(Class)
            .Build();
    }

    /// <summary>
    /// Builds the CSS classes for the input element including variants, size, rounded, shadow, states, and icon padding.
    /// </summary>
    protected override string BuildInputClass()
    {
        // The shadow lookup uses the enum default when Shadow is null, so "no shadow" and the
        // default shadow get the same classes.
        var cssBuilder = new CssBuilder()
            .AddClass("w-full outline-none transition-all duration-150")
            .AddClass(InputStyling.TextInputVariantClasses.GetValueOrDefault(Variant))
            .AddClass(InputStyling.SizeClasses.GetValueOrDefault(Size))
            .AddClass(InputStyling.RoundedClasses.GetValueOrDefault(Rounded))
            .AddClass(InputStyling.ShadowClasses.GetValueOrDefault(Shadow ?? default(Shadow)))
            .AddClass("focus:outline-none focus:ring-1 focus:ring-offset-0")
            .AddClass("disabled:bg-neutral-50 disabled:text-neutral-500 disabled:cursor-not-allowed disabled:opacity-60 " +
                      "dark:disabled:bg-neutral-800 dark:disabled:text-neutral-500", Disabled)
            .AddClass("read-only:bg-neutral-50 read-only:text-neutral-700 read-only:cursor-default " +
                      "dark:read-only:bg-neutral-800 dark:read-only:text-neutral-200", ReadOnly)
            .AddClass(GetValidationBorderClasses())
            .AddClass("pl-10", IconStart != null || IconStartName.HasValue); // Padding if icon at start

        // Padding for icon at end
        bool hasClearButton = ShowClearButton && !ReadOnly && !Disabled;
        bool hasIconEnd = IconEnd != null || IconEndName.HasValue;
        // This counts only for the padding on its own; when the clear button or end icon is
        // present as well, the padding is the same as for that element alone.
        bool hasValidationIcon = ShowValidationIcon && (IsValid || IsInvalid) && ShouldShowValidationState;

        // Calculate required padding based on number of icons
        // We need enough padding so text doesn't overlap the right icons
        if (hasClearButton && hasIconEnd)
        {
            // Two icons: clear button + IconEnd
            cssBuilder.AddClass("pr-20"); // 80px total to accommodate both icons
        }
        else if (hasClearButton || hasIconEnd || hasValidationIcon)
        {
            // One icon: clear button, IconEnd, or validation icon
            cssBuilder.AddClass("pr-10"); // 40px right padding
        }

        // Caller classes come last, so they follow the built-in padding and variant classes.
        cssBuilder.AddClass(InputClass)
                  .AddClass(CssClass);

        return cssBuilder.Build();
    }

    /// <summary>
    /// Builds the CSS classes for icon wrapper spans with positioning and color classes.
    /// </summary>
    protected string BuildIconClass(bool isEnd = false)
    {
        return new CssBuilder()
            .AddClass("absolute top-1/2 -translate-y-1/2 flex items-center pointer-events-none")
            .AddClass(isEnd ? "right-3" : "left-3")
            .AddClass("text-neutral-400")
            .Build();
    }

    /// <summary>
    /// Builds the CSS classes for validation icon wrapper spans positioned at the right side.
    /// </summary>
    protected string BuildValidationIconClass(bool isValid)
    {
        return GetValidationIconClasses(isValid);
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Handles focus events and invokes the OnFocus callback.
    /// </summary>
    protected async Task HandleFocusAsync(FocusEventArgs args)
    {
        await OnFocus.InvokeAsync(args);
    }

    /// <summary>
    /// Handles blur events and invokes the OnBlur callback.
    /// </summary>
    protected async Task HandleBlurAsync(FocusEventArgs args)
    {
        await OnBlur.InvokeAsync(args);
    }

    /// <summary>
    /// Handles input change events, updates the value, and invokes the OnChange callback.
    /// Skips update if Text parameter is set.
    /// </summary>
    protected async Task HandleInputAsync(ChangeEventArgs args)
    {
        // A null event value stays null rather than becoming an empty string.
        var newValue = args.Value?.ToString();

        // Don't update if Text is set (overrides Value display).
        // Also don't skip if ValueExpression is set, as the change is intentional
        // for EditForm two-way binding.
        if (!string.IsNullOrEmpty(Text) && ValueExpression == null)
        {
            return;
        }

        // Standalone input writes the inner value directly; bound input goes through
        // CurrentValueAsString, so parsing and change notification run.
        if (IsUncontrolled)
        {
            InternalValue = newValue;
        }
        else
        {
            CurrentValueAsString = newValue;
        }

        await OnChange.InvokeAsync(newValue);
    }

    #endregion

    #region Attributes

    /// <summary>
    /// Builds the HTML attributes dictionary for the input element including class, type, placeholder, and accessibility attributes.
    /// </summary>
    protected Dictionary<string, object> BuildInputAttributes()
    {
        // The "readonly" entry is written again after these attributes when the element is
        // rendered, where it also becomes true whenever Text is set.
        var attributes = new Dictionary<string, object>
        {
            ["class"] = BuildInputClass(),
            ["type"] = InputType,
            ["id"] = InputId,
            ["disabled"] = Disabled,
            ["readonly"] = ReadOnly
        };

        // Optional attributes
        if (!string.IsNullOrWhiteSpace(Name))
        {
            attributes["name"] = Name;
        }

        if (!string.IsNullOrWhiteSpace(Placeholder))
        {
            attributes["placeholder"] = Placeholder;
        }

        if (MaxLength.HasValue)
        {
            attributes["maxlength"] = MaxLength.Value;
        }

        if (MinLength.HasValue)
        {
            attributes["minlength"] = MinLength.Value;
        }

        if (!string.IsNullOrWhiteSpace(Pattern))
        {
            attributes["pattern"] = Pattern;
        }

        if (!string.IsNullOrWhiteSpace(Autocomplete))
        {
            attributes["autocomplete"] = Autocomplete;
        }

        // Accessibility attributes
        if (!string.IsNullOrWhiteSpace(AriaLabel))
        {
            attributes["aria-label"] = AriaLabel;
        }

        if (!string.IsNullOrWhiteSpace(AriaDescribedBy))
        {
            attributes["aria-describedby"] = AriaDescribedBy;
        }

        if (Required)
        {
            attributes["aria-required"] = "true";
        }

        if (IsInvalid)
        {
            attributes["aria-invalid"] = "true";
        }

        return attributes;
    }

    #endregion

    #region Render Tree

    /// <summary>
    /// Builds the render tree for the component, including container, label, icons, input element, and validation icons.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Sequence numbers 700 to 752 are fixed for each element, so Blazor can match elements
        // across renders; changing them forces those parts to be rebuilt.
        __builder.OpenElement(700, "div");
        __builder.AddAttribute(701, "class", BuildContainerClass());

        // Label (rendered above the input, not inside the box)
        if (!string.IsNullOrWhiteSpace(Label))
        {
            __builder.OpenComponent<Label>(702);
            __builder.AddComponentParameter(703, "For", InputId);
            __builder.AddComponentParameter(704, "Text", Label);
            __builder.AddComponentParameter(705, "Required", Required);
            __builder.AddComponentParameter(706, "Class", "mb-1.5");
            __builder.CloseComponent();
        }

        // Wrapper for input and icons
        __builder.OpenElement(707, "div");
        __builder.AddAttribute(708, "class", "relative");

        // IconStart
        if (IconStart != null || IconStartName.HasValue)
        {
            __builder.OpenElement(709, "span");
            __builder.AddAttribute(710, "class", BuildIconClass(isEnd: false));

            if (IconStart != null)
            {
                __builder.AddContent(711, IconStart);
            }
            else if (IconStartName.HasValue)
            {
                __builder.OpenComponent<Icon.Icon>(712);
                __builder.AddComponentParameter(713, "Name", IconStartName.Value);
                __builder.AddComponentParameter(714, "Size", Size.Sm);
                __builder.CloseComponent();
            }

            __builder.CloseElement();
        }

        // Input
        __builder.OpenElement(715, "input");

        // Set attributes (class, type, placeholder, aria)
        __builder.AddMultipleAttributes(716, BuildInputAttributes());

        // Set value and readonly
        __builder.AddAttribute(717, "value", DisplayValue);
        // A non-empty Text makes the field read-only in the browser, which matches
        // HandleInputAsync ignoring typed input in that case.
        __builder.AddAttribute(718, "readonly", ReadOnly || !string.IsNullOrEmpty(Text));

        // Event handlers
        __builder.AddAttribute(719, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleInputAsync));
        __builder.AddAttribute(720, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, HandleFocusAsync));
        __builder.AddAttribute(721, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, HandleBlurAsync));

        __builder.CloseElement(); // </input>

        // Validation Icon (Valid) - only shows when field is touched or form is submitted
        if (ShowValidationIcon && IsValid && ShouldShowValidationState)
        {
            __builder.OpenElement(722, "span");
            __builder.AddAttribute(723, "class", BuildValidationIconClass(isValid: true));

            if (ValidIcon != null)
            {
                __builder.AddContent(724, ValidIcon);
            }
            else if (ValidIconName.HasValue)
            {
                __builder.OpenComponent<Icon.Icon>(725);
                __builder.AddComponentParameter(726, "Name", ValidIconName.Value);
                __builder.AddComponentParameter(727, "Size", Size.Sm);
                __builder.CloseComponent();
            }
            else
            {
                __builder.OpenComponent<Icon.Icon>(728);
                __builder.AddComponentParameter(729, "Name", IconName.CheckCircle);
                __builder.AddComponentParameter(730, "Size", Size.Sm);
                __builder.CloseComponent();
            }

            __builder.CloseElement();
        }

        // Validation Icon (Invalid) - only shows when field is touched or form is submitted
        if (ShowValidationIcon && IsInvalid && ShouldShowValidationState)
        {
            __builder.OpenElement(731, "span");
            __builder.AddAttribute(732, "class", BuildValidationIconClass(isValid: false));

            if (InvalidIcon != null)
            {
                __builder.AddContent(733, InvalidIcon);
            }
            else if (InvalidIconName.HasValue)
            {
                __builder.OpenComponent<Icon.Icon>(734);
                __builder.AddComponentParameter(735, "Name", InvalidIconName.Value);
                __builder.AddComponentParameter(736, "Size", Size.Sm);
                __builder.CloseComponent();
            }
            else
            {
                __builder.OpenComponent<Icon.Icon>(737);
                __builder.AddComponentParameter(738, "Name", IconName.XCircle);
                __builder.AddComponentParameter(739, "Size", Size.Sm);
                __builder.CloseComponent();
            }

            __builder.CloseElement();
        }

        // IconEnd
        if (IconEnd != null || IconEndName.HasValue)
        {
            // The end icon is shifted left only while the clear button is actually shown, which
            // needs non-empty text and a field that is neither read-only nor disabled.
            __builder.OpenElement(740, "span");
            // Position IconEnd further left if clear button also exists
            var iconEndClass = ShowClearButton &&
                               !string.IsNullOrEmpty(DisplayValue) &&
                               !ReadOnly && !Disabled
                ? "absolute right-12 top-1/2 -translate-y-1/2" // Shifted left to avoid overlap
                : BuildIconClass(isEnd: true);
            __builder.AddAttribute(741, "class", iconEndClass);

            if (IconEnd != null)
            {
                __builder.AddContent(742, IconEnd);
            }
            else
            {
                __builder.OpenComponent<Icon.Icon>(750);
                __builder.AddComponentParameter(751, "Name", IconEndName!.Value);
                __builder.AddComponentParameter(752, "Size", Size.Sm);
                __builder.CloseComponent();
            }

            __builder.CloseElement();
        }

        // Clear Button
        if (ShowClearButton &&
            !string.IsNullOrEmpty(DisplayValue) &&
            !ReadOnly && !Disabled)
        {
            // Setting type "button" stops the click from submitting an enclosing form.
            __builder.OpenElement(743, "button");
            __builder.AddAttribute(744, "type", "button");
            __builder.AddAttribute(745, "class", "absolute right-4 top-1/2 -translate-y-1/2 " +
                           "text-error-400 hover:text-error-600 " +
                           "dark:text-error-500 dark:hover:text-error-300 " +
                           "focus:outline-none transition-colors");
            __builder.AddAttribute(746, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearInput));

            __builder.OpenComponent<Icon.Icon>(747);
            __builder.AddComponentParameter(748, "Name", IconName.X);
            __builder.AddComponentParameter(749, "Size", Size.Sm);
            __builder.CloseComponent();

            __builder.CloseElement();
        }

        __builder.CloseElement(); // </div>
        __builder.CloseElement(); // </div>
    }
    
    #endregion

    /// <summary>
    /// Holds the value referenced by the generated ValueExpression in uncontrolled mode.
    /// </summary>
    private class TextInputValueWrapper
    {
        public string? Value { get; set; }
    }
}
