using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;

namespace RalvoVio.UI.Components.ToggleButton;

/// <summary>
/// Componente ToggleButton Enterprise-Grade.
/// Checkbox-like toggle che supporta anche il pattern Checked:
/// - false → ColorFalseValue (default: Danger)
/// - null → ColorIndeterminateValue (default: Secondary) quando Checked è assente o non settato
/// - true → ColorTrueValue (default: Success)
/// Pattern duale: component interno (Value/ValueChanged) e display-only (Checked).
/// </summary>
public partial class ToggleButton : InputComponentBase<bool>
{
    /// <summary>
    /// Wrapper per usare Value normale come ValueExpression.
    /// </summary>
    private class ToggleButtonValueWrapper
    {
        public bool Value { get; set; }
    }

    /// <summary>
    /// Distinguishes "never set" from an explicit false, since CurrentValue alone is false in both
    /// cases; only this flag lets CurrentColor pick ColorIndeterminateValue.
    /// </summary>
    private bool _hasBeenSet;
    /// <summary>
    /// Holds the value that the synthesized ValueExpression reads, so the base input component has
    /// an expression to point at even when the caller binds none.
    /// </summary>
    private ToggleButtonValueWrapper? _valueWrapper;
    /// <summary>
    /// Ombra del componente.
    /// </summary>
    [Parameter]
    public Shadow? Shadow { get; set; }

    /// <summary>
    /// Dimensione compatta del componente.
    /// </summary>
    [Parameter]
    public Size Size { get; set; } = Size.Md;

    /// <summary>
    /// Rounded del componente.
    /// </summary>
    [Parameter]
    public Rounded Rounded { get; set; } = Rounded.Full;

    /// <summary>
    /// Contenuto del label personalizzato.
    /// </summary>
    [Parameter] 
    public RenderFragment? LabelContent { get; set; }

    /// <summary>
    /// Colore quando Checked è true.
    /// </summary>
    [Parameter]
    public Color ColorTrueValue { get; set; } = Color.Success;

    /// <summary>
    /// Colore quando Checked è false.
    /// </summary>
    [Parameter]
    public Color ColorFalseValue { get; set; } = Color.Danger;

    /// <summary>
    /// Colore quando Checked è null (indeterminate).
    /// </summary>
    [Parameter]
    public Color ColorIndeterminateValue { get; set; } = Color.Secondary;

    /// <summary>
    /// Mostra il label accanto al toggle.
    /// </summary>
    [Parameter]
    public bool ShowLabel { get; set; } = true;

    /// <summary>
    /// Valore booleano per modalità display-only.
    /// Quando presente, il componente diventa solo visualizzazione dello stato.
    /// Se non fornito, il componente gestisce autonomamente lo stato Value/CurrentValue.
    /// </summary>
    [Parameter]
    public bool? Checked { get; set; }

    /// <summary>
    /// Indica se il componente è in modalità display-only.
    /// </summary>
    protected bool IsDisplayOnly => Checked.HasValue;

    /// <summary>
    /// Valore da visualizzare: Checked se display-only, altrimenti CurrentValue per componente interno.
    /// </summary>
    protected bool DisplayValue => Checked ?? CurrentValue;

    /// <summary>
    /// Colore corrente basato sullo stato.
    /// LOGICA: Checked (se presente) → ColorTrueValue/ColorFalseValue; altrimenti _hasBeenSet/CurrentValue.
    /// </summary>
    protected Color CurrentColor => Checked.HasValue
        ? (Checked.Value ? ColorTrueValue : ColorFalseValue)
        : (!_hasBeenSet && !CurrentValue)
            ? ColorIndeterminateValue
            : CurrentValue
                ? ColorTrueValue
                : ColorFalseValue;

    /// <summary>
    /// Classi CSS computate per il container.
    /// </summary>
    protected string ComputedContainerClass
        => new CssBuilder()
            .AddClass("inline-flex items-center gap-3")
            .AddClass(Width, !string.IsNullOrEmpty(Width))
            .AddClass(Class)
            .Build();

    /// <summary>
    /// Classi CSS computate per il toggle button.
    /// </summary>
    protected string ComputedToggleClass
        => new CssBuilder()
            .AddClass("relative inline-flex items-center")
            .AddClass("rounded-full")
            .AddClass("transition-all duration-150")
            .AddClass("focus:outline-none focus:ring-2 focus:ring-offset-2")
            .AddClass(SizeClasses.GetValueOrDefault(Size))
            .AddClass("cursor-pointer", !Disabled && !ReadOnly && !IsDisplayOnly)
            .AddClass("cursor-not-allowed opacity-50", Disabled)

            // Validation border classes
            .AddClass(GetValidationBorderClasses(), ShowValidation)

            // Color classes
            .AddClass(ColorClasses.GetValueOrDefault(CurrentColor))
            .AddClass(ColorHoverClasses.GetValueOrDefault(CurrentColor), !Disabled && !ReadOnly && !IsDisplayOnly)

            // Focus ring colors
            .AddClass(FocusRingClasses.GetValueOrDefault(CurrentColor))
            .Build();

    /// <summary>
    /// Classi CSS computate per il thumb (cerchio interno).
    /// </summary>
    protected string ComputedThumbClass
        => new CssBuilder()
            .AddClass("absolute left-0.5 top-1/2 -translate-y-1/2")
            .AddClass("bg-white dark:bg-neutral-200 rounded-full")
            .AddClass("shadow-sm")
            .AddClass("transition-transform duration-150")
            .AddClass(ThumbSizeClasses.GetValueOrDefault(Size))

            // Posizione thumb basata su DisplayValue
            .AddClass(ThumbTranslateClasses.GetValueOrDefault(Size), DisplayValue)
            .Build();

    /// <summary>
    /// Classi CSS computate per il label.
    /// </summary>
    protected string ComputedLabelClass
        => new CssBuilder()
            .AddClass("text-sm font-medium text-neutral-700 dark:text-neutral-300")
            .AddClass("cursor-pointer", !Disabled)
            .AddClass("cursor-not-allowed opacity-50", Disabled)
            .Build();

    /// <summary>
    /// Gestisce il toggle quando l'utente clicca.
    /// </summary>
    protected async Task HandleToggleAsync()
    {
        // Display-only and read-only modes ignore clicks, so a Checked value supplied by the
        // parent is never overwritten from inside the component.
        if (Disabled || ReadOnly || IsDisplayOnly)
        {
            return;
        }

        // Set before the value changes so the next render uses the true/false colors rather than
        // the indeterminate one, even when the new value is false.
        _hasBeenSet = true;
        var newValue = !CurrentValue;
        // Goes through the string path so TryParseValueFromString and the base input's change
        // notification run; bool.ToString gives "True"/"False", which bool.TryParse accepts.
        CurrentValueAsString = newValue.ToString();
        await OnChange.InvokeAsync(newValue);
    }

    /// <summary>
    /// Builds the attributes spread onto the button element; entries from AdditionalAttributes are
    /// applied last and overwrite same-named keys, including class, role and type.
    /// </summary>
    protected Dictionary<string, object> BuildToggleAttributes()
    {
        var toggleAttrs = new Dictionary<string, object>
        {
            ["type"] = "button",
            ["class"] = ComputedToggleClass,
            ["role"] = "switch",
            ["aria-checked"] = DisplayValue.ToString().ToLower()
        };

        if (!string.IsNullOrWhiteSpace(Id))
        {
            toggleAttrs["id"] = Id;
        }

        if (!string.IsNullOrWhiteSpace(AriaLabel))
        {
            toggleAttrs["aria-label"] = AriaLabel;
        }

        // Display-only renders the button disabled, while ReadOnly does not add this attribute and
        // is only blocked in the click handler.
        if (Disabled || IsDisplayOnly)
        {
            toggleAttrs["disabled"] = true;
        }

        if (AdditionalAttributes is not null)
        {
            foreach (var attr in AdditionalAttributes)
            {
                toggleAttrs[attr.Key] = attr.Value;
            }
        }

        return toggleAttrs;
    }

    /// <summary>
    /// Imposta i parametri del componente e configura il binding unificato (Value/Checked).
    /// </summary>
    public override Task SetParametersAsync(ParameterView parameters)
    {
        // The presence check only looks at whether the parameter was passed; a ValueExpression
        // supplied by the caller (for example via @bind-Value) skips all the wrapping below.
        var hasValueExpression = parameters.TryGetValue<Expression<Func<bool>?>>(nameof(ValueExpression), out _);
        var hasValueChanged = parameters.TryGetValue<EventCallback<bool>>(nameof(ValueChanged), out _);
        // Controllo null esplicito
        var hasChecked = parameters.TryGetValue<bool?>(nameof(Checked), out var checkedValue) && checkedValue.HasValue;

        // Solo se NON c'è un ValueExpression esplicito
        if (!hasValueExpression)
        {
            // Applica i parametri
            parameters.SetParameterProperties(this);

            // Crea o aggiorna il wrapper per Value
            _valueWrapper ??= new ToggleButtonValueWrapper();
            
            // hasChecked is true only when Checked is passed with a non-null value, so
            // Checked=null falls through to the Value path.
            if (hasChecked)
            {
                // Checked è presente - usa quel valore
                _valueWrapper.Value = checkedValue!.Value;
                // Value mirrors Checked so CurrentValue and DisplayValue agree in display-only
                // mode.
                Value = checkedValue.Value;
                
                // Se Checked è fornito, lo stato è considerato impostato
                _hasBeenSet = true;
            }
            else
            {
                // Dopo aver applicato i parametri, Value potrebbe essere stato settato
                _valueWrapper.Value = Value;
                
                // Verifica se il Value è stato effettivamente settato
                var hasValue = parameters.TryGetValue<bool>(nameof(Value), out _);
                // Only an explicitly passed Value marks the state as set; a default false still
                // shows the indeterminate color.
                if (hasValue)
                {
                    _hasBeenSet = true;
                }
            }

            // Imposta ValueExpression
            ValueExpression = () => _valueWrapper.Value;
            
            // Intercetta ValueChanged per sincronizzare wrapper e Value
            if (hasValueChanged)
            {
                // Captures the caller's callback before it is replaced, so the wrapper stays in
                // sync and the caller is still notified.
                var originalHandler = ValueChanged;
                ValueChanged = EventCallback.Factory.Create<bool>(this, async (bool newVal) =>
                {
                    _valueWrapper.Value = newVal;
                    Value = newVal;
                    // Chiama l'handler originale
                    if (originalHandler.HasDelegate)
                    {
                        await originalHandler.InvokeAsync(newVal);
                    }
                });
            }
            else
            {
                // With no caller callback, the change is only stored locally, letting the toggle
                // work unbound.
                ValueChanged = EventCallback.Factory.Create<bool>(this, (bool newVal) =>
                {
                    _valueWrapper.Value = newVal;
                    Value = newVal;
                });
            }

            // Parameters were already applied with SetParameterProperties; passing an empty view
            // keeps the base from reapplying them and overwriting the ValueExpression and
            // ValueChanged set here.
            return base.SetParametersAsync(ParameterView.Empty);
        }

        return base.SetParametersAsync(parameters);
    }

    /// <summary>
    /// Parsing stringa → valore booleano.
    /// </summary>
    protected override bool TryParseValueFromString(
            string? value,
            out bool result,
            out string validationErrorMessage)
    {
        // Any string that bool.TryParse rejects, including null or empty, yields false with a
        // validation message instead of throwing.
        if (bool.TryParse(value, out var parsedValue))
        {
            result = parsedValue;
            validationErrorMessage = string.Empty;
            return true;
        }

        result = false;
        validationErrorMessage = $"Il valore '{value}' non è un valore booleano valido.";
        return false;
    }

    /// <summary>
    /// Mapping Size → dimensioni toggle (width/height).
    /// </summary>
    private static readonly Dictionary<Size, string> SizeClasses = new()
    {
        [Size.Xs] = "h-5 w-9",
        [Size.Sm] = "h-6 w-11",
        [Size.Md] = "h-7 w-14",
        [Size.Lg] = "h-8 w-16",
        [Size.Xl] = "h-9 w-20"
    };

    /// <summary>
    /// Mapping Size → dimensioni thumb.
    /// </summary>
    private static readonly Dictionary<Size, string> ThumbSizeClasses = new()
    {
        [Size.Xs] = "h-3.5 w-3.5",
        [Size.Sm] = "h-4 w-4",
        [Size.Md] = "h-5 w-5",
        [Size.Lg] = "h-6 w-6",
        [Size.Xl] = "h-7 w-7"
    };

    /// <summary>
    /// Mapping Size → traslazione thumb (verifica width: h-5 w-9 → translate-x-4).
    /// </summary>
    private static readonly Dictionary<Size, string> ThumbTranslateClasses = new()
    {
        [Size.Xs] = "translate-x-4",
        [Size.Sm] = "translate-x-5",
        [Size.Md] = "translate-x-7",
        [Size.Lg] = "translate-x-8",
        [Size.Xl] = "translate-x-11"
    };

    
    /// <summary>
    /// Mapping Color → bg-* per le classi del toggle.
    /// </summary>
    private static readonly Dictionary<Color, string> ColorClasses = new()
    {
        [Color.Default] = "bg-neutral-200",
        [Color.Primary] = "bg-primary-600",
        [Color.Secondary] = "bg-neutral-600",
        [Color.Success] = "bg-success-600",
        [Color.Warning] = "bg-warning-500",
        [Color.Danger] = "bg-error-600",
        [Color.Info] = "bg-info-600"
    };

    /// <summary>
    /// Mapping Color → hover states per le classi del toggle.
    /// </summary>
    private static readonly Dictionary<Color, string> ColorHoverClasses = new()
    {
        [Color.Default] = "hover:bg-neutral-300",
        [Color.Primary] = "hover:bg-primary-700",
        [Color.Secondary] = "hover:bg-neutral-700",
        [Color.Success] = "hover:bg-success-700",
        [Color.Warning] = "hover:bg-warning-600",
        [Color.Danger] = "hover:bg-error-700",
        [Color.Info] = "hover:bg-info-700"
    };

    /// <summary>
    /// Mapping Color → focus ring classes per il toggle (focus:ring-*).
    /// </summary>
    private static readonly Dictionary<Color, string> FocusRingClasses = new()
    {
        [Color.Default] = "focus:ring-neutral-500",
        [Color.Primary] = "focus:ring-primary-500",
        [Color.Secondary] = "focus:ring-neutral-500",
        [Color.Success] = "focus:ring-success-500",
        [Color.Warning] = "focus:ring-warning-500",
        [Color.Danger] = "focus:ring-error-500",
        [Color.Info] = "focus:ring-info-500"
    };
}
