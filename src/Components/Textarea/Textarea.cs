using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Components.Form;
using RalvoVio.UI.Constants;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace RalvoVio.UI.Components.Textarea;

public class Textarea : InputComponentBase<string>
{
    private TextareaValueWrapper? _valueWrapper;

    /// <summary>
    /// Gets or sets the size variant of the textarea.
    /// </summary>
    [Parameter] public Size Size { get; set; } = Size.Md;

    /// <summary>
    /// Gets or sets the shadow intensity.
    /// </summary>
    [Parameter] public Shadow? Shadow { get; set; }

    /// <summary>
    /// Gets or sets custom label content.
    /// </summary>
    [Parameter] public RenderFragment? LabelContent { get; set; }

    /// <summary>
    /// Gets or sets the border radius.
    /// </summary>
    [Parameter] public Rounded Rounded { get; set; } = Rounded.Md;

    /// <summary>
    /// Gets or sets the number of visible text lines.
    /// </summary>
    [Parameter] public int Rows { get; set; } = 4;

    /// <summary>
    /// Gets or sets the number of visible character columns (alternative to Width for specific styling).
    /// </summary>
    [Parameter] public int? Cols { get; set; }

    /// <summary>
    /// Gets or sets whether the textarea can be resized by the user.
    /// </summary>
    [Parameter] public ResizeMode Resize { get; set; } = ResizeMode.Vertical;

    /// <summary>
    /// Gets or sets the maximum number of characters allowed.
    /// </summary>
    [Parameter] public int? MaxLength { get; set; }

    /// <summary>
    /// Gets or sets whether to show character count.
    /// </summary>
    [Parameter] public bool ShowCharacterCount { get; set; } = false;

    /// <summary>
    /// Gets or sets whether to auto-resize the textarea based on content.
    /// </summary>
    [Parameter] public bool AutoResize { get; set; } = false;

    /// <summary>
    /// Gets or sets the text value for display-only mode (disables editing).
    /// </summary>
    [Parameter] public string? Text { get; set; }

    /// <summary>
    /// Gets a value indicating whether the textarea is in display-only mode.
    /// </summary>
    protected bool IsDisplayOnly => !string.IsNullOrEmpty(Text);

    /// <summary>
    /// Gets the current value to display (either Text or CurrentValue).
    /// </summary>
    protected string? DisplayValue => IsDisplayOnly ? Text : CurrentValue;

    /// <summary>
    /// Gets the current character count.
    /// </summary>
    protected int CurrentLength => DisplayValue?.Length ?? 0;

    /// <summary>
    /// Gets a value indicating whether the character count is near the limit (>90%).
    /// </summary>
    protected bool IsNearLimit => MaxLength.HasValue && CurrentLength >= MaxLength.Value * 0.9;

    /// <summary>
    /// Gets a value indicating whether the character count is over the limit.
    /// </summary>
    protected bool IsOverLimit => MaxLength.HasValue && CurrentLength > MaxLength.Value;

    /// <summary>
    /// Width and Class go on the outer wrapper, not on the textarea, so custom classes size the
    /// whole block including label and counter.
    /// </summary>
    protected string ComputedContainerClass => new CssBuilder()
        .AddClass(Width)
        .AddClass(Class)
        .Build();

    protected string ComputedTextareaClass
    {
        get
        {
            var builder = new CssBuilder()
                .AddClass("w-full outline-none transition-all duration-150") // Base classes
                .AddClass(InputStyling.TextareaSizeClasses.GetValueOrDefault(Size))
                .AddClass(InputStyling.RoundedClasses.GetValueOrDefault(Rounded))
                .AddClass(InputStyling.ShadowClasses.GetValueOrDefault(Shadow.GetValueOrDefault()));

            // Background based on theme
            builder.AddClass("bg-white dark:bg-neutral-900");

            // Text colors
            builder.AddClass("text-neutral-900 dark:text-neutral-100");
            builder.AddClass("placeholder:text-neutral-400 dark:placeholder:text-neutral-500");

            // Borders
            builder.AddClass("border border-neutral-200 dark:border-neutral-700");
            // Focus and border colours are added before the validation classes so the later
            // validation border classes can take precedence where the generated CSS orders them
            // that way.
            builder.AddClass("focus:border-primary-500 dark:focus:border-primary-400");
            builder.AddClass("focus:ring-1 focus:ring-primary-500 dark:focus:ring-primary-400");

            // Resize behavior
            builder.AddClass(GetResizeClass());

            // State classes
            if (Disabled)
            {
                // Disabled wins over read-only, so a field that is both shows only the disabled
                // styling.
                builder.AddClass("cursor-not-allowed opacity-50");
            }
            else if (ReadOnly || IsDisplayOnly)
            {
                builder.AddClass("cursor-default");
            }

            // Validation states (override border classes)
            builder.AddClass(GetValidationBorderClasses());

            // Resize
            switch (Resize)
            {
                // The resize class is added a second time here, in addition to GetResizeClass, so
                // both additions must be kept matching.
                case ResizeMode.None:
                    builder.AddClass("resize-none");
                    break;
                case ResizeMode.Vertical:
                    builder.AddClass("resize-y");
                    break;
                case ResizeMode.Horizontal:
                    builder.AddClass("resize-x");
                    break;
                case ResizeMode.Both:
                    builder.AddClass("resize");
                    break;
            }

            return builder.Build();
        }
    }

    /// <summary>
    /// Used only for consumers of the class; the render path draws the label through Form.Label
    /// with its own spacing.
    /// </summary>
    protected string ComputedLabelClass => new CssBuilder()
        .AddClass("block text-sm font-medium text-neutral-700 dark:text-neutral-300 mb-1")
        .Build();

    protected string ComputedHelperTextClass => new CssBuilder()
        .AddClass("text-sm text-neutral-500 dark:text-neutral-400 mt-1")
        .Build();

    protected string ComputedCharacterCountClass
    {
        get
        {
            var builder = new CssBuilder()
                .AddClass("text-xs mt-1 text-right");

            // Over-limit is checked first because every over-limit length also counts as near the
            // limit. With MaxLength 100, 90 to 100 gives the warning colour and 101 or more gives
            // the error colour.
            if (IsOverLimit)
            {
                builder.AddClass("text-error-600 dark:text-error-400 font-semibold");
            }
            else if (IsNearLimit)
            {
                builder.AddClass("text-warning-600 dark:text-warning-400");
            }
            else
            {
                builder.AddClass("text-neutral-500 dark:text-neutral-400");
            }

            return builder.Build();
        }
    }

    /// <summary>
    /// The input base requires ValueExpression; when the caller binds only Value or nothing, a
    /// private wrapper stands in so the base initialisation does not fail.
    /// </summary>
    public override async Task SetParametersAsync(ParameterView parameters)
    {
        // Prevent Blazor from automatically binding to Value parameter
        // We'll use ValueExpression (which is set by @bind-Value) instead
        if (!parameters.TryGetValue<System.Linq.Expressions.Expression<Func<string>>>("ValueExpression", out _))
        {
            // If no ValueExpression, we're in auto-generation mode
            // Check if ValueChanged exists
            var hasValueChanged = parameters.TryGetValue<EventCallback<string>>("ValueChanged", out _);

            // Set parameters manually to avoid EditContext initialization issues
            parameters.SetParameterProperties(this);

            // Initialize wrapper with Value
            if (_valueWrapper == null)
            {
                // Created once and reused, so the expression and callbacks built on later
                // parameter sets keep pointing at the same object.
                _valueWrapper = new TextareaValueWrapper();
            }
            // A null Value is stored as an empty string.
            _valueWrapper.Value = Value ?? string.Empty;

            // CRITICAL: Create stable wrapper for ValueExpression
            // This allows @bind-Value to work without EditContext errors
            ValueExpression = () => _valueWrapper.Value;

            // CRITICAL: Create stable ValueChanged
            if (hasValueChanged)
            {
                // If user provided ValueChanged (2-way binding), preserve it
                var original = ValueChanged;
                // Updating the wrapper and Value before calling the parent's callback keeps this
                // component's view correct even if the parent does not re-render.
                ValueChanged = EventCallback.Factory.Create<string>(this, async (string newValue) =>
                {
                    if (_valueWrapper != null)
                    {
                        _valueWrapper.Value = newValue;
                    }
                    // Value is overwritten locally; the next parameter set from the parent
                    // replaces it again.
                    Value = newValue; // Update parent's Value property
                    if (original.HasDelegate)
                    {
                        await original.InvokeAsync(newValue);
                    }
                });
            }
            else
            {
                // No ValueChanged - just update wrapper
                ValueChanged = EventCallback.Factory.Create<string>(this, (string newValue) =>
                {
                    if (_valueWrapper != null)
                    {
                        _valueWrapper.Value = newValue;
                    }
                    Value = newValue;
                });
            }

            // Don't call base.SetParametersAsync - parameters already set
            // Just call base with empty to trigger validation setup
            await base.SetParametersAsync(ParameterView.Empty);
        }
        else
        {
            // ValueExpression provided (from @bind-Value), use normal base behavior
            await base.SetParametersAsync(parameters);
        }
    }

    /// <summary>
    /// Any string, including null, parses successfully, so conversion never produces a parse error
    /// for this component.
    /// </summary>
    protected override bool TryParseValueFromString(string? value, out string? result, out string? validationErrorMessage)
    {
        result = value;
        validationErrorMessage = string.Empty;
        return true;
    }

    protected async Task HandleInput(ChangeEventArgs e)
    {
        // When the field is disabled, read-only or in display-only mode, input is ignored and the
        // bound value never changes.
        if (Disabled || ReadOnly || IsDisplayOnly) return;

        var newValue = e.Value?.ToString();

        // Setting CurrentValueAsString goes through parsing, ValueChanged and validation
        // notification in the base class.
        CurrentValueAsString = newValue;
        await OnChange.InvokeAsync(newValue);
    }

    protected void HandleChange(ChangeEventArgs e)
    {
        if (Disabled || ReadOnly || IsDisplayOnly) return;

        // Both oninput and onchange are wired, so a typed value is written on every keystroke and
        // once more when the field loses focus.
        CurrentValueAsString = e.Value?.ToString();
    }

    private string GetResizeClass()
    {
        // Unknown enum values fall back to vertical resizing, which matches the parameter's
        // default.
        return Resize switch
        {
            ResizeMode.None => "resize-none",
            ResizeMode.Vertical => "resize-y",
            ResizeMode.Horizontal => "resize-x",
            ResizeMode.Both => "resize",
            _ => "resize-y"
        };
    }

    protected Dictionary<string, object> BuildTextareaAttributes()
    {
        // Placeholder is always emitted, as an empty string when null, so the attribute stays
        // present.
        var attributes = new Dictionary<string, object>
        {
            ["class"] = ComputedTextareaClass,
            ["placeholder"] = Placeholder ?? string.Empty,
            ["rows"] = Rows
        };

        if (Cols.HasValue)
        {
            attributes["cols"] = Cols.Value;
        }

        if (MaxLength.HasValue)
        {
            // The browser also limits typing to this length, so the over-limit styling shows
            // mainly for values set from code or from Text.
            attributes["maxlength"] = MaxLength.Value;
        }

        attributes["id"] = InputId;

        if (Required)
        {
            attributes["required"] = true;
        }

        if (ReadOnly || IsDisplayOnly)
        {
            // Display-only text is marked readonly rather than disabled, so it stays focusable and
            // selectable.
            attributes["readonly"] = true;
        }

        if (Disabled)
        {
            attributes["disabled"] = true;
        }

        if (!string.IsNullOrWhiteSpace(AriaLabel))
        {
            attributes["aria-label"] = AriaLabel;
        }

        // Accessibility: mark as invalid if validation is showing
        if (ShowValidation)
        {
            attributes["aria-invalid"] = "true";
        }

        return attributes;
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", ComputedContainerClass);

        // Label
        if (!string.IsNullOrWhiteSpace(Label))
        {
            __builder.OpenComponent<Form.Label>(2);
            __builder.AddComponentParameter(3, "For", InputId);
            __builder.AddComponentParameter(4, "Text", Label);
            __builder.AddComponentParameter(5, "Required", Required);
            __builder.AddComponentParameter(6, "Class", "mb-1.5"); // Ensure spacing
            __builder.CloseComponent();
        }

        // <textarea> element
        __builder.OpenElement(7, "textarea");
        // Set value directly as attribute - this ensures textarea displays the value
        // Blazor will handle updates through oninput event handler
        __builder.AddAttribute(8, "value", DisplayValue);

        // Event handlers
        __builder.AddAttribute(9, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleInput));
        __builder.AddAttribute(10, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleChange));
        __builder.AddAttribute(11, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, e => OnFocus.InvokeAsync(e)));
        __builder.AddAttribute(12, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, e => OnBlur.InvokeAsync(e)));

        // Other attributes
        __builder.AddMultipleAttributes(13, BuildTextareaAttributes());

        __builder.CloseElement(); // </textarea>

        // Character count (if enabled and MaxLength is set)
        if (ShowCharacterCount && MaxLength.HasValue)
        {
            __builder.OpenElement(14, "div");
            __builder.AddAttribute(15, "class", ComputedCharacterCountClass);
            // The counter is drawn only when MaxLength is set; ShowCharacterCount on its own shows
            // nothing.
            __builder.AddContent(16, CurrentLength);
            __builder.AddContent(17, " / ");
            __builder.AddContent(18, MaxLength);
            __builder.CloseElement();
        }

        __builder.CloseElement(); // Container div
    }

    /// <summary>
    /// Mutable holder so the captured ValueExpression always reads the latest value without being
    /// rebuilt.
    /// </summary>
    private class TextareaValueWrapper
    {
        public string? Value { get; set; }
    }
}
