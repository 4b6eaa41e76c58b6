using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Constants;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace RalvoVio.UI.Components.Input;

/// <summary>
/// Numeric input component with support for int, long, decimal, double, float
/// </summary>
public partial class NumericInput<TValue> : InputComponentBase<TValue>
{
    /// <summary>
    /// Reference to wrapper for ValueExpression lambda
    /// </summary>
    private NumericInputValueWrapper? _valueWrapper;

    /// <summary>
    /// Container element reference
    /// </summary>
    protected ElementReference ContainerReference { get; set; }

    /// <summary>
    /// Visual variant
    /// </summary>
    [Parameter]
    public Variant Variant { get; set; }

    /// <summary>
    /// Shadow effect
    /// </summary>
    [Parameter]
    public Shadow? Shadow { get; set; }

    /// <summary>
    /// Minimum allowed value
    /// </summary>
    [Parameter]
    public TValue? Min { get; set; }

    /// <summary>
    /// Maximum allowed value
    /// </summary>
    [Parameter]
    public TValue? Max { get; set; }

    /// <summary>
    /// Step for increment/decrement
    /// </summary>
    [Parameter]
    public TValue? Step { get; set; }

    /// <summary>
    /// HTML autocomplete attribute
    /// </summary>
    [Parameter]
    public string? Autocomplete { get; set; }

    /// <summary>
    /// Label font weight
    /// </summary>
    [Parameter]
    public FontWeight? LabelFontWeight { get; set; }

    /// <summary>
    /// Text transformation for label
    /// </summary>
    [Parameter]
    public TextTransform LabelTextTransform { get; set; }

    /// <summary>
    /// Icon at the beginning of the input
    /// </summary>
    [Parameter]
    public RenderFragment? IconStart { get; set; }

    /// <summary>
    /// Icon name at the beginning
    /// </summary>
    [Parameter]
    public IconName? IconStartName { get; set; }

    /// <summary>
    /// Icon at the end of the input
    /// </summary>
    [Parameter]
    public RenderFragment? IconEnd { get; set; }

    /// <summary>
    /// Icon name at the end
    /// </summary>
    [Parameter]
    public IconName? IconEndName { get; set; }

    /// <summary>
    /// Custom validation icon (shown when IsValid is true)
    /// </summary>
    [Parameter]
    public RenderFragment? ValidIcon { get; set; }

    /// <summary>
    /// Validation icon name for valid state
    /// </summary>
    [Parameter]
    public IconName? ValidIconName { get; set; }

    /// <summary>
    /// Custom validation icon (shown when IsInvalid is true)
    /// </summary>
    [Parameter]
    public RenderFragment? InvalidIcon { get; set; }

    /// <summary>
    /// Validation icon name for invalid state
    /// </summary>
    [Parameter]
    public IconName? InvalidIconName { get; set; }

    /// <summary>
    /// Size of the input
    /// </summary>
    [Parameter]
    public Size Size { get; set; } = Size.Md;

    /// <summary>
    /// Border radius
    /// </summary>
    [Parameter]
    public Rounded Rounded { get; set; } = Rounded.Md;

    /// <summary>
    /// Show min/max range indicator
    /// </summary>
    [Parameter]
    public bool ShowRange { get; set; } = false;

    /// <summary>
    /// Decimal places for display
    /// </summary>
    [Parameter]
    public int DecimalPlaces { get; set; } = 2;

    /// <summary>
    /// Format string for display (e.g., "N2" for 2 decimal places)
    /// </summary>
    [Parameter]
    public string? FormatString { get; set; }

    /// <summary>
    /// Culture for number formatting
    /// </summary>
    [Parameter]
    public CultureInfo? Culture { get; set; }

    /// <summary>
    /// Display value (formatted)
    /// </summary>
    protected string DisplayValue
    {
        get
        {
            // The number box takes and reports invariant text, so the value is written the same way;
            // null shows an empty box, 0 shows "0".
            return FormatValueForAttribute(CurrentValue);
        }
    }

    /// <summary>
    /// Get the effective culture used to format the range text
    /// </summary>
    protected CultureInfo EffectiveCulture => Culture ?? CultureInfo.CurrentCulture;

    // A non-nullable TValue's Min, Max and Step are never null, so whether they were given is
    // whether the caller passed them; otherwise an int box gets min=0 max=0 and cannot step.
    private bool _minGiven, _maxGiven, _stepGiven;
    protected bool HasMin => _minGiven && Min != null;
    protected bool HasMax => _maxGiven && Max != null;

    /// <summary>
    /// Override SetParametersAsync to ensure ValueExpression is always set, also when no ValueExpression is supplied
    /// </summary>
    public override async Task SetParametersAsync(ParameterView parameters)
    {
        _minGiven = parameters.TryGetValue<TValue>(nameof(Min), out _);
        _maxGiven = parameters.TryGetValue<TValue>(nameof(Max), out _);
        _stepGiven = parameters.TryGetValue<TValue>(nameof(Step), out _);
        // Only the presence of these parameters matters here; their values are read later through
        // the normal parameter assignment.
        var hasValueExpression = parameters.TryGetValue<Expression<Func<TValue>>>("ValueExpression", out _);
        var hasValueChanged = parameters.TryGetValue<EventCallback<TValue>>("ValueChanged", out _);

        if (!hasValueExpression)
        {
            // Without a ValueExpression, the parameters are assigned directly to this instance so
            // the wrapper, ValueExpression and ValueChanged can be set up before the base class
            // runs.
            parameters.SetParameterProperties(this);

            // The wrapper is reused across parameter sets, so the ValueExpression lambda keeps
            // pointing at the same holder.
            if (_valueWrapper == null)
            {
                _valueWrapper = new NumericInputValueWrapper();
            }
            _valueWrapper.Value = Value;

            // The generated ValueExpression reads the wrapper instead of the Value property, so
            // the base class always receives an expression.
            ValueExpression = () => _valueWrapper.Value;

            if (hasValueChanged)
            {
                // The caller's callback is captured before ValueChanged is replaced, so it can
                // still be invoked after the local copies are updated.
                var originalCallback = ValueChanged;
                ValueChanged = EventCallback.Factory.Create<TValue>(this, async (TValue? newValue) =>
                {
                    if (_valueWrapper != null)
                    {
                        // A null value is stored as the type's default, so a nullable TValue is
                        // left null and a non-nullable one becomes 0.
                        _valueWrapper.Value = newValue ?? default!;
                    }
                    Value = newValue ?? default(TValue);

                    if (originalCallback.HasDelegate)
                    {
                        await originalCallback.InvokeAsync(newValue);
                    }
                });
            }
            else
            {
                // With no ValueChanged from the caller, this callback updates only the wrapper and
                // Value, so edits stay inside the component.
                ValueChanged = EventCallback.Factory.Create<TValue>(this, (TValue? newValue) =>
                {
                    if (_valueWrapper != null)
                    {
                        _valueWrapper.Value = newValue ?? default!;
                    }
                    Value = newValue ?? default(TValue);
                });
            }

            // Parameters are already assigned at this point, so an empty view is passed; passing
            // the original set again would overwrite the generated ValueExpression and
            // ValueChanged.
            await base.SetParametersAsync(ParameterView.Empty);
        }
        else
        {
            // A caller-supplied ValueExpression means normal binding, so parameters are passed
            // through unchanged.
            await base.SetParametersAsync(parameters);
        }
    }

    /// <summary>
    /// Parse string value to TValue (override for numeric types)
    /// </summary>
    protected override bool TryParseValueFromString(string? value, out TValue result, out string validationErrorMessage)
    {
        result = default;
        validationErrorMessage = string.Empty;

        // Empty or whitespace input succeeds and yields default(TValue): null for nullable types,
        // 0 otherwise.
        if (string.IsNullOrWhiteSpace(value))
            return true;

        // Nullable<T> is unwrapped, so int? is parsed as int and the boxed result still casts to
        // TValue.
        Type type = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);

        try
        {
            object? parsedValue = null;

            if (type == typeof(int))
            {
                // Integer styles allow a leading sign and surrounding whitespace but no group
                // separators or decimals, so "1.5" fails for int and long.
                if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int intValue))
                    parsedValue = intValue;
            }
            else if (type == typeof(long))
            {
                if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long longValue))
                    parsedValue = longValue;
            }
            else if (type == typeof(float))
            {
                // The browser reports the number box's text in invariant form, so "1.5" is 1.5
                // whatever the culture; Float plus AllowThousands also accepts exponents.
                if (float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float floatValue))
                    parsedValue = floatValue;
            }
            else if (type == typeof(double))
            {
                if (double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double doubleValue))
                    parsedValue = doubleValue;
            }
            else if (type == typeof(decimal))
            {
                // The Number style accepts group and decimal separators but no exponent, so "1e3"
                // fails for decimal.
                if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal decimalValue))
                    parsedValue = decimalValue;
            }
            else
            {
                // Any TValue outside int, long, float, double and decimal always fails, with this
                // message.
                validationErrorMessage = $"Tipo numerico {type.Name} non supportato.";
                return false;
            }

            // A null parsedValue means the matching TryParse returned false, and the
            // invalid-number message follows.
            if (parsedValue != null)
            {
                result = (TValue)parsedValue;
                return true;
            }

            validationErrorMessage = $"Il valore '{value}' non è un numero valido.";
            return false;
        }
        catch
        {
            validationErrorMessage = $"Il valore '{value}' non è un numero valido.";
            return false;
        }
    }

    /// <summary>
    /// Build container CSS classes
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
    /// Build input CSS classes
    /// </summary>
    protected override string BuildInputClass()
    {
        return new CssBuilder()
            .AddClass("w-full outline-none transition-all duration-150")
            .AddClass(InputStyling.TextInputVariantClasses.GetValueOrDefault(Variant))
            .AddClass(InputStyling.SizeClasses.GetValueOrDefault(Size))
            .AddClass(InputStyling.RoundedClasses.GetValueOrDefault(Rounded))
            .AddClass(InputStyling.ShadowClasses.GetValueOrDefault(Shadow.GetValueOrDefault()))
            .AddClass("focus:outline-none focus:ring-1 focus:ring-offset-0")
            .AddClass("disabled:bg-neutral-50 disabled:text-neutral-500 disabled:cursor-not-allowed disabled:opacity-60 dark:disabled:bg-neutral-800 dark:disabled:text-neutral-500", Disabled)
            .AddClass("read-only:bg-neutral-50 read-only:text-neutral-700 read-only:cursor-default dark:read-only:bg-neutral-800 dark:read-only:text-neutral-200", ReadOnly)
            .AddClass(GetValidationBorderClasses())
            .AddClass("pl-10", IconStart != null || IconStartName.HasValue)
            .AddClass("pr-10", IconEnd != null || IconEndName.HasValue || (ShowValidationIcon && (IsValid || IsInvalid) && ShouldShowValidationState))
            .AddClass(InputClass)
            .AddClass(CssClass)
            .Build();
    }

    /// <summary>
    /// Build icon CSS classes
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
    /// Build validation icon CSS classes
    /// </summary>
    protected string BuildValidationIconClass(bool isValid)
    {
        return GetValidationIconClasses(isValid);
    }

    /// <summary>
    /// Build range text CSS classes
    /// </summary>
    protected string BuildRangeTextClass()
    {
        return new CssBuilder()
            .AddClass("mt-1.5 text-sm text-neutral-500 dark:text-neutral-400")
            .Build();
    }

    /// <summary>
    /// Handle focus event
    /// </summary>
    protected async Task HandleFocusAsync(FocusEventArgs args)
    {
        await OnFocus.InvokeAsync(args);
    }

    /// <summary>
    /// Handle blur event
    /// </summary>
    protected async Task HandleBlurAsync(FocusEventArgs args)
    {
        await OnBlur.InvokeAsync(args);
    }

    /// <summary>
    /// Handle input changes with numeric parsing
    /// </summary>
    protected async Task HandleInputAsync(ChangeEventArgs args)
    {
        string? stringValue = args.Value?.ToString();

        if (string.IsNullOrWhiteSpace(stringValue))
        {
            // The box also reports "" while it holds a partial number such as "-", so a
            // non-nullable value is left alone; a nullable one is cleared.
            if (default(TValue) != null)
                return;
            // In uncontrolled mode, InternalValue holds the value; otherwise the text goes through
            // CurrentValueAsString so the base class parses it and raises ValueChanged.
            if (IsUncontrolled)
            {
                InternalValue = default(TValue);
            }
            else
            {
                CurrentValueAsString = string.Empty;
            }
            // Clearing the field still raises OnChange, with null.
            await OnChange.InvokeAsync(default(TValue));
            return;
        }

        // Text that does not parse is ignored: the stored value keeps its last valid value and
        // OnChange is not raised.
        if (TryParseValueFromString(stringValue, out TValue? parsedValue, out _))
        {
            if (IsUncontrolled)
            {
                InternalValue = parsedValue;
            }
            else
            {
                // The raw text is passed on, not the parsed value, so the base class parses it
                // again with TryParseValueFromString.
                CurrentValueAsString = stringValue;
            }
            await OnChange.InvokeAsync(parsedValue);
        }
    }

    /// <summary>
    /// Build input attributes dictionary
    /// </summary>
    protected Dictionary<string, object> BuildInputAttributes()
    {
        // The type is number, so the browser accepts and reports values in invariant format, and
        // value is set from the invariant DisplayValue.
        var attributes = new Dictionary<string, object>
        {
            { "class", BuildInputClass() },
            { "type", "number" },
            { "id", InputId },
            { "disabled", Disabled },
            { "readonly", ReadOnly }
        };

        if (!string.IsNullOrWhiteSpace(Name))
            attributes["name"] = Name;

        if (!string.IsNullOrWhiteSpace(Placeholder))
            attributes["placeholder"] = Placeholder;

        if (HasMin)
            attributes["min"] = FormatValueForAttribute(Min);

        if (HasMax)
            attributes["max"] = FormatValueForAttribute(Max);

        if (_stepGiven && Step != null)
            attributes["step"] = FormatValueForAttribute(Step);

        if (!string.IsNullOrWhiteSpace(Autocomplete))
            attributes["autocomplete"] = Autocomplete;

        if (!string.IsNullOrWhiteSpace(AriaLabel))
            attributes["aria-label"] = AriaLabel;

        if (!string.IsNullOrWhiteSpace(AriaDescribedBy))
            attributes["aria-describedby"] = AriaDescribedBy;

        if (Required)
            attributes["aria-required"] = "true";

        if (IsInvalid)
            attributes["aria-invalid"] = "true";

        return attributes;
    }

    /// <summary>
    /// Format numeric value for display using the effective culture
    /// </summary>
    protected string FormatValue(TValue? value)
    {
        if (value == null)
            return string.Empty;

        // FormatString is a numeric format such as "N2".
        if (!string.IsNullOrWhiteSpace(FormatString))
            return ((IFormattable)value).ToString(FormatString, EffectiveCulture);

        Type type = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);

        if (type == typeof(decimal) || type == typeof(double) || type == typeof(float))
        {
            // With DecimalPlaces 2 and an it-IT culture, 1234.5 displays as "1.234,50".
            string format = $"N{DecimalPlaces}";
            // Decimal is converted to double before formatting, so very precise decimals may be
            // rounded in the displayed text.
            return Convert.ToDouble(value).ToString(format, EffectiveCulture);
        }

        return Convert.ToString(value, EffectiveCulture) ?? string.Empty;
    }

    /// <summary>
    /// Format numeric value for HTML attributes using InvariantCulture
    /// (HTML attributes such as min/max/step always require invariant culture)
    /// </summary>
    private string FormatValueForAttribute(TValue? value)
    {
        if (value == null)
            return string.Empty;

        // Invariant culture keeps "." as the decimal separator, e.g. 0.5 becomes "0.5" whatever
        // the UI culture.
        return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
    }

    /// <summary>
    /// Holder for the value exposed through the generated ValueExpression
    /// </summary>
    private class NumericInputValueWrapper
    {
        public TValue? Value { get; set; }
    }
}
