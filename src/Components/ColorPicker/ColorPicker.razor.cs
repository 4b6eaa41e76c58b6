using System.Linq.Expressions;
using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Components.Form;
using RalvoVio.UI.Components.Icon;
using RalvoVio.UI.Constants;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace RalvoVio.UI.Components.ColorPicker;

/// <summary>
/// Enterprise color picker component with swatch button, hex input, and native color picker.
/// Follows enterprise ColorPicker UX/UI patterns with multiple input methods and presets.
/// </summary>
public partial class ColorPicker : InputComponentBase<string>
{
    /// <summary>
    /// Wrapper class to hold the color value for ValueExpression compatibility.
    /// </summary>
    private class ColorPickerValueWrapper
    {
        /// <summary>
        /// Backing store read by the generated ValueExpression when the parent binds Value without
        /// one.
        /// </summary>
        public string? Value { get; set; }
    }

    /// <summary>
    /// Created once and reused across parameter sets, so the ValueExpression lambda always reads
    /// the same instance.
    /// </summary>
    private ColorPickerValueWrapper? _valueWrapper;
    /// <summary>
    /// Input visual variant — definisce il colore del bordo focus.
    /// </summary>
    [Parameter]
    public Variant Variant { get; set; }

    /// <summary>
    /// Size of the input and swatch.
    /// Default: Md
    /// </summary>
    [Parameter]
    public Size Size { get; set; } = Size.Md;

    /// <summary>
    /// Border-radius dell'input.
    /// Default: Md
    /// </summary>
    [Parameter]
    public Rounded Rounded { get; set; } = Rounded.Md;
    /// <summary>
    /// Shadow override for input.
    /// </summary>
    [Parameter]
    public Shadow? Shadow { get; set; }

    /// <summary>
    /// Text value to display (read-only). When set, displays this text instead of CurrentValue.
    /// </summary>
    [Parameter]
    public string? Text { get; set; }

    /// <summary>
    /// Label content as RenderFragment.
    /// </summary>
    [Parameter]
    public RenderFragment? LabelContent { get; set; }

    /// <summary>
    /// Quick preset colors to display (e.g., ["#FF0000", "#00FF00", "#0000FF"]).
    /// </summary>
    [Parameter]
    public List<string>? PresetColors { get; set; }

    /// <summary>
    /// Whether to show predefined preset colors.
    /// Default: true
    /// </summary>
    [Parameter]
    public bool ShowPresets { get; set; } = true;

    /// <summary>
    /// Whether to show the color grid with common colors.
    /// Default: true
    /// </summary>
    [Parameter]
    public bool ShowColorGrid { get; set; } = true;

    /// <summary>
    /// Whether to show the native HTML5 color picker input.
    /// Default: true
    /// </summary>
    [Parameter]
    public bool ShowNativePicker { get; set; } = true;

    /// <summary>
    /// Controls whether the dropdown is rendered; the markup hides it again when the field cannot
    /// be edited.
    /// </summary>
    private bool ShowPicker { get; set; }
    /// <summary>
    /// Read by the delayed close in HandleBlur to tell whether focus has come back.
    /// </summary>
    private bool IsFocused { get; set; }

    // Predefined color palette
    private static readonly List<string> DefaultColors = new()
    {
        "#EF4444", "#DC2626", "#B91C1C", "#991B1B", // Red
        "#F97316", "#EA580C", "#C2410C", "#9A3412", // Orange
        "#EAB308", "#CA8A04", "#A16207", "#854D0E", // Yellow
        "#22C55E", "#16A34A", "#15803D", "#166534", // Green
        "#14B8A6", "#0D9488", "#0F766E", "#115E59", // Teal
        "#3B82F6", "#2563EB", "#1D4ED8", "#1E40AF", // Blue
        "#A855F7", "#9333EA", "#7E22CE", "#6B21A8", // Purple
        "#EC4899", "#DB2777", "#BE185D", "#9F1239", // Pink
        "#F5F5F5", "#D4D4D4", "#A3A3A3", "#737373", // Grayscale
        "#525252", "#404040", "#262626", "#171717"  // Grayscale darker
    };

    // Input height mapping per size — coerente con tutte le altre Input form
    private static readonly Dictionary<Size, string> InputHeightClasses = new()
    {
        [Size.Xs] = "h-8",
        [Size.Sm] = "h-9",
        [Size.Md] = "h-10",
        [Size.Lg] = "h-11",
        [Size.Xl] = "h-12"
    };

    // Input padding con spazio per lo swatch a sinistra
    private static readonly Dictionary<Size, string> InputPaddingClasses = new()
    {
        [Size.Xs] = "pl-12 pr-3 text-xs",
        [Size.Sm] = "pl-12 pr-3 text-sm",
        [Size.Md] = "pl-14 pr-3 text-sm",
        [Size.Lg] = "pl-16 pr-4 text-base",
        [Size.Xl] = "pl-16 pr-4 text-base"
    };

    // Swatch sizes (small square, ~70% of input height)
    private static readonly Dictionary<Size, string> SwatchSizeClasses = new()
    {
        [Size.Xs] = "h-6 w-6 left-1",
        [Size.Sm] = "h-7 w-7 left-1",
        [Size.Md] = "h-8 w-8 left-1",
        [Size.Lg] = "h-9 w-9 left-1.5",
        [Size.Xl] = "h-10 w-10 left-1.5"
    };

    /// <summary>
    /// Whether this component is in display-only mode (Text parameter is set).
    /// </summary>
    protected bool IsDisplayOnly => !string.IsNullOrEmpty(Text);

    /// <summary>
    /// Display value - Text if set (display-only mode), otherwise CurrentValue.
    /// </summary>
    protected string DisplayValue => (IsDisplayOnly ? Text : CurrentValue) ?? "#000000";

    /// <summary>
    /// Container CSS classes.
    /// </summary>
    protected string ComputedContainerClass => new CssBuilder()
        .AddClass("relative")
        .AddClass(Width, !string.IsNullOrEmpty(Width))
        .AddClass("w-full", string.IsNullOrEmpty(Width))
        .AddClass(Class)
        .Build();

    /// <summary>
    /// Label CSS classes.
    /// </summary>
    protected string ComputedLabelClass => new CssBuilder()
        .AddClass("block text-sm font-medium text-neutral-700 dark:text-neutral-300 mb-2")
        .Build();

    /// <summary>
    /// Input container CSS classes.
    /// </summary>
    protected string ComputedInputContainerClass => new CssBuilder()
        .AddClass("relative flex items-center")
        .Build();

    /// <summary>
    /// Swatch button CSS classes.
    /// </summary>
    protected string ComputedSwatchClass => new CssBuilder()
        .AddClass("absolute z-10 top-1/2 -translate-y-1/2 rounded border-2 cursor-pointer transition-all")
        .AddClass("border-neutral-300 dark:border-neutral-700 hover:border-neutral-400 dark:hover:border-neutral-500", !Disabled)
        .AddClass("border-neutral-200 dark:border-neutral-800", Disabled)
        .AddClass(SwatchSizeClasses.GetValueOrDefault(Size))
        .Build();

    /// <summary>
    /// Swatch button inline style (background color).
    /// </summary>
    protected string ComputedSwatchStyle => $"background-color: {DisplayValue}; background-image: linear-gradient({DisplayValue}, {DisplayValue}), {GetCheckerboardPattern()}; background-size: auto, 8px 8px, 8px 8px; background-position: 0 0, 0 0, 4px 4px";

    /// <summary>
    /// Input CSS classes using InputStyling constants.
    /// </summary>
    protected string ComputedInputClass
    {
        get
        {
            // Shadow.GetValueOrDefault() turns a null Shadow into the enum's default value, so the
            // lookup key is never null.
            var builder = new CssBuilder()
                .AddClass("w-full font-mono transition-colors outline-none")
                // Stile visivo derivato da Variant
                .AddClass(InputStyling.TextInputVariantClasses.GetValueOrDefault(Variant))
                // Dimensione e border-radius
                .AddClass(InputStyling.SizeClasses.GetValueOrDefault(Size))
                .AddClass(InputStyling.RoundedClasses.GetValueOrDefault(Rounded))
                // Shadow
                .AddClass(InputStyling.ShadowClasses.GetValueOrDefault(Shadow.GetValueOrDefault()))
                // Padding specifico per ColorPicker (include spazio per swatch)
                .AddClass(InputPaddingClasses.GetValueOrDefault(Size))
                // Focus
                .AddClass("focus:outline-none focus:ring-1 focus:ring-offset-0")
                // Disabled state
                .AddClass("disabled:bg-neutral-50 disabled:text-neutral-500 disabled:cursor-not-allowed disabled:opacity-60 dark:disabled:bg-neutral-800 dark:disabled:text-neutral-500", Disabled)
                // Read-only state
                .AddClass("read-only:bg-neutral-50 read-only:text-neutral-700 read-only:cursor-default dark:read-only:bg-neutral-800 dark:read-only:text-neutral-200", ReadOnly || IsDisplayOnly)
                // Validation state
                .AddClass(GetValidationBorderClasses());

            // Padding destro: per spazio icona validazione
            if (ShowValidationIcon && (IsValid || IsInvalid) && ShouldShowValidationState)
            {
                // pr-14 leaves room for the check or cross icon; it is added after
                // InputPaddingClasses, so the size's own pr-3 or pr-4 is also present in the class
                // list.
                builder.AddClass("pr-14");
            }
            else
            {
                builder.AddClass("pr-10");
            }

            return builder.Build();
        }
    }

    /// <summary>
    /// Color picker dropdown CSS classes.
    /// </summary>
    protected string ComputedPickerClass => new CssBuilder()
        .AddClass("absolute z-50 mt-2 p-4 bg-white dark:bg-neutral-800 rounded-lg shadow-lg dark:shadow-2xl border border-neutral-200 dark:border-neutral-700")
        .AddClass("w-80")
        .Build();

    /// <summary>
    /// Preset colors grid CSS classes.
    /// </summary>
    protected string ComputedPresetsGridClass => new CssBuilder()
        .AddClass("grid grid-cols-8 gap-2")
        .Build();

    /// <summary>
    /// Color grid CSS classes.
    /// </summary>
    protected string ComputedColorGridClass => new CssBuilder()
        .AddClass("grid grid-cols-8 gap-2")
        .Build();

    /// <summary>
    /// Preset color button CSS classes.
    /// </summary>
    protected string ComputedPresetButtonClass => new CssBuilder()
        .AddClass("h-8 w-8 rounded border-2 border-neutral-300 dark:border-neutral-600 cursor-pointer transition-all")
        .AddClass("hover:scale-110 hover:border-neutral-400 dark:hover:border-neutral-500")
        .Build();

    /// <summary>
    /// Grid color button CSS classes.
    /// </summary>
    protected string ComputedColorButtonClass => new CssBuilder()
        .AddClass("h-8 w-8 rounded border-2 border-neutral-300 dark:border-neutral-600 cursor-pointer transition-all")
        .AddClass("hover:scale-110 hover:border-neutral-400 dark:hover:border-neutral-500")
        .Build();

    /// <summary>
    /// Error message CSS classes.
    /// </summary>
    protected string ComputedErrorClass => new CssBuilder()
        .AddClass("mt-1.5 text-sm text-error-600")
        .Build();

    /// <summary>
    /// Helper text CSS classes.
    /// </summary>
    protected string ComputedHelperClass => new CssBuilder()
        .AddClass("mt-1.5 text-sm text-neutral-600 dark:text-neutral-400")
        .Build();

    /// <summary>
    /// Handles text input color change.
    /// </summary>
    protected async Task HandleInput(ChangeEventArgs e)
    {
        // A null event value is ignored instead of clearing the value. Display-only mode also
        // blocks edits, even though it is not a real ReadOnly setting.
        if (Disabled || ReadOnly || IsDisplayOnly || e.Value == null)
        {
            return;
        }

        var inputValue = e.Value.ToString() ?? string.Empty;
        
        // Ensure hex starts with #
        if (!string.IsNullOrWhiteSpace(inputValue) && !inputValue.StartsWith("#"))
        {
            // Typing "FF0000" is stored as "#FF0000". An empty or whitespace-only entry is passed
            // on unchanged, so clearing the field clears the value.
            inputValue = "#" + inputValue;
        }

        await HandleValueChangeAsync(inputValue);
    }

    /// <summary>
    /// Handles native color input change.
    /// </summary>
    protected async Task HandleNativeColorInput(ChangeEventArgs e)
    {
        // Unlike the text input, only Disabled is checked here; HandleValueChangeAsync below also
        // rejects ReadOnly, and the panel holding this input is not shown in display-only mode.
        if (Disabled || e.Value == null)
        {
            return;
        }

        // Falls back to black if ToString yields null.
        var colorValue = e.Value.ToString() ?? "#000000";
        // The panel stays open while the native input is in use, so the value is set without
        // SelectColor, which closes it.
        await HandleValueChangeAsync(colorValue);
    }

    /// <summary>
    /// Selects a color from preset or grid.
    /// </summary>
    protected async Task SelectColor(string color)
    {
        if (Disabled || ReadOnly || IsDisplayOnly)
        {
            return;
        }

        await HandleValueChangeAsync(color);
        // Closed only after the value change has been awaited, so the new colour and the closed
        // dropdown show in the same render.
        ShowPicker = false;
    }

    /// <summary>
    /// Toggles the color picker dropdown.
    /// </summary>
    protected void TogglePicker()
    {
        // Without this guard, clicking the swatch could open a dropdown on a field that cannot be
        // edited.
        if (!Disabled && !ReadOnly && !IsDisplayOnly)
        {
            ShowPicker = !ShowPicker;
        }
    }

    /// <summary>
    /// Handles focus event.
    /// </summary>
    protected async Task HandleFocus(FocusEventArgs e)
    {
        IsFocused = true;
        // Focus always opens the dropdown, while the swatch click toggles it; the markup still
        // hides it when Disabled, ReadOnly or display-only.
        ShowPicker = true;
        await OnFocus.InvokeAsync(e);
    }

    /// <summary>
    /// Handles blur event.
    /// </summary>
    protected async Task HandleBlur(FocusEventArgs e)
    {
        IsFocused = false;
        
        // Delay closing to allow clicking on picker
        _ = Task.Delay(200).ContinueWith(_ => InvokeAsync(() =>
        {
            // Checked after the delay, not at blur time, so a quick refocus cancels the close.
            if (!IsFocused)
            {
                ShowPicker = false;
                StateHasChanged();
            }
        }));
        await OnBlur.InvokeAsync(e);
    }

    /// <summary>
    /// Gets the hex value from DisplayValue, ensuring it's in the correct format.
    /// </summary>
    protected string GetHexValue()
    {
        // DisplayValue prefers Text, so in display-only mode the native picker shows Text, not the
        // bound value.
        if (string.IsNullOrWhiteSpace(DisplayValue))
        {
            return "#000000";
        }

        var hex = DisplayValue.Trim();
        
        // Ensure it starts with #
        if (!hex.StartsWith("#"))
        {
            hex = "#" + hex;
        }

        // Convert short format (#RGB) to long format (#RRGGBB)
        if (hex.Length == 4)
        {
            // Each digit is doubled: "#F0A" becomes "#FF00AA". The native color input only accepts
            // the seven-character form.
            hex = $"#{hex[1]}{hex[1]}{hex[2]}{hex[2]}{hex[3]}{hex[3]}";
        }

        // Validate length
        if (hex.Length != 7)
        {
            // Any other length, such as "#12" or "#1234567", falls back to black so the native
            // input always gets a usable value. The digits themselves are not checked.
            return "#000000";
        }

        return hex;
    }

    /// <summary>
    /// Gets a checkerboard pattern for transparent colors visualization.
    /// </summary>
    protected string GetCheckerboardPattern()
    {
        // Two identical layers drawn under the colour layer of ComputedSwatchStyle, tiled and offset
        // there into a checkerboard, so a colour with transparency shows a pattern behind it.
        return "linear-gradient(45deg, #ccc 25%, transparent 25%, transparent 75%, #ccc 75%, #ccc), linear-gradient(45deg, #ccc 25%, transparent 25%, transparent 75%, #ccc 75%, #ccc)";
    }

    /// <summary>
    /// Override SetParametersAsync to handle ValueExpression, Value, and ValueChanged.
    /// </summary>
    public override async Task SetParametersAsync(ParameterView parameters)
    {
        // Check if ValueExpression is being set
        var hasValueExpression = parameters.TryGetValue<Expression<Func<string>>>(nameof(ValueExpression), out _);
        // ValueChanged is only checked for presence here; when ValueExpression is missing, the
        // supplied callback is wrapped below so the wrapper and Value stay in step before the
        // caller hears of the change.
        var hasValueChanged = parameters.TryGetValue<EventCallback<string>>(nameof(ValueChanged), out _);
        
        // If ValueExpression is not set, we need to set it up from Value
        if (!hasValueExpression)
        {
            // First apply parameters to set Value
            parameters.SetParameterProperties(this);
            
            // Create wrapper if needed
            _valueWrapper ??= new ColorPickerValueWrapper();
            
            // Update wrapper with current Value
            _valueWrapper.Value = Value;
            
            // Create ValueExpression from wrapper
            ValueExpression = () => _valueWrapper.Value;
            
            // Modify ValueChanged to update wrapper and call original callback
            if (hasValueChanged)
            {
                // Captured before ValueChanged is replaced, so the new callback forwards to the
                // caller's delegate and not to itself.
                var originalCallback = ValueChanged;
                ValueChanged = EventCallback.Factory.Create<string>(this, async (string newVal) =>
                {
                    // The wrapper is written first because ValueExpression reads from it; without
                    // this, the expression would keep returning the value from the last parameter
                    // set.
                    _valueWrapper.Value = newVal;
                    Value = newVal;
                    if (originalCallback.HasDelegate)
                    {
                        await originalCallback.InvokeAsync(newVal);
                    }
                });
            }
            else
            {
                // Create a callback that only updates wrapper
                ValueChanged = EventCallback.Factory.Create<string>(this, (string newVal) =>
                {
                    // With no caller callback, the component still keeps its own Value and the
                    // wrapper in step, so the typed or picked colour shows on the next render.
                    _valueWrapper.Value = newVal;
                    Value = newVal;
                });
            }
            
            // Call base with empty parameters
            await base.SetParametersAsync(ParameterView.Empty);
            // Parameters were already applied by SetParameterProperties above, so the base gets an
            // empty view; passing them again would overwrite the ValueExpression and ValueChanged
            // just built.
            return;
        }
        
        // If ValueExpression is set, call base normally
        await base.SetParametersAsync(parameters);
    }

    /// <summary>
    /// Parses value from string.
    /// </summary>
    protected override bool TryParseValueFromString(string? value, out string result, out string validationErrorMessage)
    {
        // Every string is accepted as it stands; no hex format check happens here, so malformed
        // colours never raise a parse error.
        result = value!;
        validationErrorMessage = string.Empty;
        return true;
    }
}
