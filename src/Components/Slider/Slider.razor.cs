using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace RalvoVio.UI.Components.Slider
{
    /// <summary>
    /// Componente slider/range input con supporto per value binding, valore formattato e opzionalmente text binding display-only.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Quando viene usato il parametro <see cref="Text"/> (display-only), il binding deve essere
    /// semplice: <c>Text="@Model.Value"</c>. Non usare lambda o espressioni complesse. Se serve una
    /// trasformazione, calcola la proprietà nel codice e passala direttamente. Inoltre, non esistono
    /// parametri correlati come TextFormat o TextSuffix: gestisci la formattazione nel layer di presentazione.
    /// </para>
    /// </remarks>
    public class Slider : InputComponentBase<double>
    {
        /// <summary>
        /// Valore minimo dello slider.
        /// </summary>
        [Parameter]
        public double Min { get; set; } = 0;

        /// <summary>
        /// Valore massimo dello slider.
        /// </summary>
        [Parameter]
        public double Max { get; set; } = 100;

        /// <summary>
        /// Incremento dello slider.
        /// </summary>
        [Parameter]
        public double Step { get; set; } = 1;

        /// <summary>
        /// Size dello slider tramite costanti RalvoVio.UI.Enums.Size.
        /// </summary>
        /// <remarks>
        /// Valori supportati:
        /// - RalvoVio.UI.Enums.Size.Xs
        /// - RalvoVio.UI.Enums.Size.Sm
        /// - RalvoVio.UI.Enums.Size.Md
        /// - RalvoVio.UI.Enums.Size.Lg
        /// - RalvoVio.UI.Enums.Size.Xl
        /// </remarks>
        [Parameter]
        public Size Size { get; set; } = Size.Md;

        /// <summary>
        /// Border radius dello slider tramite costanti RalvoVio.UI.Enums.Rounded.
        /// </summary>
        /// <remarks>
        /// Valori supportati:
        /// - RalvoVio.UI.Enums.Rounded.None
        /// - RalvoVio.UI.Enums.Rounded.Sm
        /// - RalvoVio.UI.Enums.Rounded.Md
        /// - RalvoVio.UI.Enums.Rounded.Lg
        /// - RalvoVio.UI.Enums.Rounded.Full
        /// - RalvoVio.UI.Enums.Rounded.SmTop
        /// - RalvoVio.UI.Enums.Rounded.MdTop
        /// - RalvoVio.UI.Enums.Rounded.LgTop
        /// - RalvoVio.UI.Enums.Rounded.SmBottom
        /// - RalvoVio.UI.Enums.Rounded.MdBottom
        /// - RalvoVio.UI.Enums.Rounded.LgBottom
        /// - RalvoVio.UI.Enums.Rounded.SmLeft
        /// - RalvoVio.UI.Enums.Rounded.MdLeft
        /// - RalvoVio.UI.Enums.Rounded.LgLeft
        /// - RalvoVio.UI.Enums.Rounded.SmRight
        /// - RalvoVio.UI.Enums.Rounded.MdRight
        /// - RalvoVio.UI.Enums.Rounded.LgRight
        /// </remarks>
        [Parameter]
        public Rounded Rounded { get; set; } = Rounded.Full;

        /// <summary>
        /// Shadow dello slider tramite costanti RalvoVio.UI.Enums.Shadow.
        /// </summary>
        /// <remarks>
        /// Valori supportati:
        /// - RalvoVio.UI.Enums.Shadow.None
        /// - RalvoVio.UI.Enums.Shadow.Xs
        /// - RalvoVio.UI.Enums.Shadow.Sm
        /// - RalvoVio.UI.Enums.Shadow.Md
        /// - RalvoVio.UI.Enums.Shadow.Lg
        /// - RalvoVio.UI.Enums.Shadow.Xl
        /// </remarks>
        [Parameter]
        public Shadow? Shadow { get; set; }

        /// <summary>
        /// Color dello slider tramite costanti RalvoVio.UI.Enums.Color.
        /// </summary>
        /// <remarks>
        /// Valori supportati:
        /// - RalvoVio.UI.Enums.Color.Default
        /// - RalvoVio.UI.Enums.Color.Primary
        /// - RalvoVio.UI.Enums.Color.Secondary
        /// - RalvoVio.UI.Enums.Color.Success
        /// - RalvoVio.UI.Enums.Color.Warning
        /// - RalvoVio.UI.Enums.Color.Danger
        /// - RalvoVio.UI.Enums.Color.Info
        /// </remarks>
        [Parameter]
        public Color Color { get; set; } = Color.Primary;

        /// <summary>
        /// Mostra il valore corrente dello slider sopra.
        /// </summary>
        [Parameter]
        public bool ShowValue { get; set; } = false;

        /// <summary>
        /// Mostra il valore formattato sul thumb come tooltip.
        /// </summary>
        [Parameter]
        public bool ShowTooltip { get; set; } = false;

        /// <summary>
        /// Formato del valore visualizzato.
        /// Esempio: "{0}%", "{0:C}", "{0:N2}"
        /// </summary>
        [Parameter]
        public string ValueFormat { get; set; } = "{0}";

        /// <summary>
        /// Testo della label personalizzato (alias per Label).
        /// </summary>
        [Parameter]
        public RenderFragment? LabelContent { get; set; }

        /// <summary>
        /// Marks personalizzati sulla timeline dello slider.
        /// </summary>
        [Parameter]
        public List<SliderMark>? Marks { get; set; }

        /// <summary>
        /// Valore da visualizzare in modalità display-only.
        /// Deve supportare SOLO `Text="@Model.Value"`: nessuna lambda o espressione a cascata.
        /// Se è presente, lo slider è disabilitato e il thumb è bloccato al valore specificato.
        /// </summary>
        [Parameter]
        public double? Text { get; set; }

        /// <summary>
        /// Cached CSS strings are rebuilt only when null, so every input that shapes a class must
        /// be tracked by the _previous* fields and must clear the cache in OnParametersSetAsync.
        /// </summary>
        private string? _cachedTrackClass;
        private string? _cachedFilledTrackClass;
        private string? _cachedThumbClass;
        private string? _cachedTooltipClass;
        private string? _cachedLabelClass;
        private string? _cachedInputClass;
        /// <summary>
        /// Snapshots of Size, Color and Disabled from the last parameter set. They start at the
        /// enum defaults and false, so the first OnParametersSetAsync compares against those
        /// defaults.
        /// </summary>
        private Size _previousSize;
        private Color _previousColor;
        private bool _previousDisabled;

        /// <summary>
        /// Size keys with no entry yield null from GetValueOrDefault, and the thumb then gets no
        /// size class instead of throwing.
        /// </summary>
        private static readonly Dictionary<Size, string> ThumbSizeClasses = new()
        {
            { Size.Xs, "h-3 w-3" },
            { Size.Sm, "h-4 w-4" },
            { Size.Md, "h-5 w-5" },
            { Size.Lg, "h-6 w-6" },
            { Size.Xl, "h-7 w-7" },
        };

        private static readonly Dictionary<Size, string> TrackHeightClasses = new()
        {
            { Size.Xs, "h-1" },
            { Size.Sm, "h-1.5" },
            { Size.Md, "h-2" },
            { Size.Lg, "h-2.5" },
            { Size.Xl, "h-3" },
        };

        /// <summary>
        /// Default and Secondary share the neutral palette. Warning uses the 500 shade where the
        /// others use 600, and this must stay in step with TrackColorClasses so thumb and fill
        /// match.
        /// </summary>
        private static readonly Dictionary<Color, string> ThumbColorClasses = new()
        {
            { Color.Default, "bg-neutral-600 hover:bg-neutral-700 focus:ring-neutral-500" },
            { Color.Primary, "bg-primary-600 hover:bg-primary-700 focus:ring-primary-500" },
            { Color.Secondary, "bg-neutral-600 hover:bg-neutral-700 focus:ring-neutral-500" },
            { Color.Success, "bg-success-600 hover:bg-success-700 focus:ring-success-500" },
            { Color.Warning, "bg-warning-500 hover:bg-warning-600 focus:ring-warning-500" },
            { Color.Danger, "bg-error-600 hover:bg-error-700 focus:ring-error-500" },
            { Color.Info, "bg-info-600 hover:bg-info-700 focus:ring-info-500" },
        };

        private static readonly Dictionary<Color, string> TrackColorClasses = new()
        {
            { Color.Default, "bg-neutral-600" },
            { Color.Primary, "bg-primary-600" },
            { Color.Secondary, "bg-neutral-600" },
            { Color.Success, "bg-success-600" },
            { Color.Warning, "bg-warning-500" },
            { Color.Danger, "bg-error-600" },
            { Color.Info, "bg-info-600" },
        };

        /// <summary>
        /// Indica se lo slider è in modalità display-only.
        /// </summary>
        protected bool IsDisplayOnly => Text.HasValue;

        /// <summary>
        /// Valore da visualizzare (display preview o valore corrente).
        /// </summary>
        protected double DisplayValue => Text ?? CurrentValue;

        /// <summary>
        /// Percentuale del valore rispetto al range (0-100).
        /// </summary>
        protected double Percentage
        {
            // An empty or inverted range (Max <= Min) returns 0 instead of dividing by zero or a
            // negative span. Values outside the range clamp to 0..100, for example Min 0, Max 200,
            // value 50 gives 25.
            get
            {
                if (Max <= Min)
                    return 0;
                return Math.Clamp((DisplayValue - Min) / (Max - Min) * 100, 0, 100);
            }
        }

        /// <summary>
        /// Valore formattato per la visualizzazione.
        /// </summary>
        protected string FormattedValue => string.Format(ValueFormat ?? "{0}", DisplayValue);

        protected string ComputedContainerClass =>
            new CssBuilder()
                .AddClass(Width, !string.IsNullOrEmpty(Width))
                .AddClass("w-full", string.IsNullOrEmpty(Width))
                .AddClass(Class)
                .Build();

        protected string ComputedSliderContainerClass =>
            new CssBuilder()
                .AddClass("relative flex items-center")
                .Build();

        protected string ComputedTrackClass
        {
            get
            {
                // The guard compares with _previousSize, which OnParametersSetAsync updates, so a
                // cached string is never served after Size changes.
                if (_cachedTrackClass != null && _previousSize == Size)
                    return _cachedTrackClass;

                _cachedTrackClass = new CssBuilder()
                    .AddClass("flex-1 relative rounded-full bg-neutral-200 dark:bg-neutral-700")
                    .AddClass(TrackHeightClasses.GetValueOrDefault(Size))
                    .Build();

                return _cachedTrackClass;
            }
        }

        protected string ComputedFilledTrackClass
        {
            get
            {
                if (_cachedFilledTrackClass != null && _previousColor == Color)
                    return _cachedFilledTrackClass;

                _cachedFilledTrackClass = new CssBuilder()
                    .AddClass("absolute top-0 left-0 h-full rounded-full")
                    .AddClass("transition-all duration-150 will-change-[width]")
                    .AddClass(TrackColorClasses.GetValueOrDefault(Color))
                    .Build();

                return _cachedFilledTrackClass;
            }
        }

        protected string ComputedInputClass
        {
            get
            {
                // The input is opacity-0 and covers the track, so it takes the pointer while the
                // visible thumb is only a drawn element.
                if (_cachedInputClass != null && _previousDisabled == Disabled)
                    return _cachedInputClass;

                _cachedInputClass = new CssBuilder()
                    .AddClass("absolute w-full h-full opacity-0 cursor-pointer")
                    .AddClass("cursor-not-allowed", Disabled)
                    .Build();

                return _cachedInputClass;
            }
        }

        protected string ComputedThumbClass
        {
            get
            {
                // The thumb depends on all three tracked inputs, so any one of them differing
                // forces a rebuild.
                if (
                    _cachedThumbClass != null
                    && _previousSize == Size
                    && _previousColor == Color
                    && _previousDisabled == Disabled
                )
                    return _cachedThumbClass;

                // pointer-events-none lets clicks and drags fall through to the transparent range
                // input underneath.
                _cachedThumbClass = new CssBuilder()
                    .AddClass("absolute top-1/2 -translate-y-1/2 -translate-x-1/2")
                    .AddClass("rounded-full border-2 border-white dark:border-neutral-900 shadow-md")
                    .AddClass("transition-all duration-150 will-change-[left]")
                    .AddClass("pointer-events-none")
                    .AddClass(ThumbSizeClasses.GetValueOrDefault(Size))
                    .AddClass(ThumbColorClasses.GetValueOrDefault(Color))
                    .AddClass("opacity-50 cursor-not-allowed", Disabled)
                    .Build();

                return _cachedThumbClass;
            }
        }

        protected string ComputedTooltipClass
        {
            get
            {
                // Tooltip and label classes depend on no parameter, so once built they stay valid.
                // They are cleared only as a side effect of the general invalidation.
                if (_cachedTooltipClass != null)
                    return _cachedTooltipClass;

                _cachedTooltipClass = new CssBuilder()
                    .AddClass("absolute -top-10 left-1/2 -translate-x-1/2")
                    .AddClass("px-2 py-1 text-xs font-medium text-white")
                    .AddClass("bg-neutral-900 dark:bg-neutral-800 rounded shadow-lg")
                    .AddClass("opacity-0 group-hover:opacity-100")
                    .AddClass("transition-opacity duration-150")
                    .AddClass("pointer-events-none whitespace-nowrap")
                    .Build();

                return _cachedTooltipClass;
            }
        }

        protected string ComputedLabelClass
        {
            get
            {
                if (_cachedLabelClass != null)
                    return _cachedLabelClass;

                _cachedLabelClass = new CssBuilder()
                    .AddClass("block text-sm font-medium text-neutral-700 dark:text-neutral-300 mb-2")
                    .Build();

                return _cachedLabelClass;
            }
        }

        /// <summary>
        /// Percentage is formatted with the invariant culture, so CSS gets "25.5%" in any culture.
        /// </summary>
        protected string ComputedFilledTrackStyle => FormattableString.Invariant($"width: {Percentage}%");

        protected string ComputedThumbStyle => FormattableString.Invariant($"left: {Percentage}%");

        /// <summary>
        /// The _previous* snapshots are updated here, before the cached getters run during render,
        /// so a getter guard never sees a stale match.
        /// </summary>
        protected override Task OnParametersSetAsync()
        {
            // Invalida la cache quando Size, Color o Disabled cambiano
            if (_previousSize != Size || _previousColor != Color || _previousDisabled != Disabled)
            {
                _cachedTrackClass = null;
                _cachedFilledTrackClass = null;
                _cachedThumbClass = null;
                _cachedInputClass = null;
                _cachedTooltipClass = null;
                _cachedLabelClass = null;

                _previousSize = Size;
                _previousColor = Color;
                _previousDisabled = Disabled;
            }
            return base.OnParametersSetAsync();
        }

        /// <summary>
        /// Gestisce l'input dal slider.
        /// </summary>
        protected async Task HandleInput(ChangeEventArgs e)
        {
            // Interaction is ignored in disabled, read-only and display-only modes, which keeps a
            // Text-bound slider fixed at its value.
            if (Disabled || ReadOnly || IsDisplayOnly || e.Value is null)
                return;

            // Unparseable input is dropped silently. The value goes through CurrentValueAsString
            // so the base class runs TryParseValueFromString and validation. The range input
            // reports invariant text.
            if (double.TryParse(e.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var newValue))
            {
                CurrentValueAsString = newValue.ToString(CultureInfo.InvariantCulture);
                await OnChange.InvokeAsync(newValue);
            }
        }

        /// <summary>
        /// Costruisce gli attributi da applicare all'input.
        /// </summary>
        protected Dictionary<string, object> BuildSliderAttributes()
        {
            // These attributes are spread onto the outer container div, not onto the range input,
            // so the ARIA role applies to the wrapper.
            var attrs = new Dictionary<string, object>
            {
                { "role", "slider" },
                { "aria-valuenow", DisplayValue.ToString(CultureInfo.InvariantCulture) },
                { "aria-valuemin", Min.ToString(CultureInfo.InvariantCulture) },
                { "aria-valuemax", Max.ToString(CultureInfo.InvariantCulture) },
            };

            if (!string.IsNullOrWhiteSpace(Id))
                attrs["id"] = Id;

            if (!string.IsNullOrWhiteSpace(AriaLabel))
                attrs["aria-label"] = AriaLabel;

            if (Disabled || ReadOnly || IsDisplayOnly)
                attrs["aria-disabled"] = "true";

            // Applica gli attributi aggiuntivi passati dall'esterno
            if (AdditionalAttributes != null)
            {
                // Caller attributes are applied last and overwrite keys with the same name,
                // including role, id and the aria values.
                foreach (var attr in AdditionalAttributes)
                {
                    attrs[attr.Key] = attr.Value;
                }
            }

            return attrs;
        }

        /// <summary>
        /// Calcola la posizione CSS di un mark.
        /// </summary>
        protected string GetMarkPosition(double markValue)
        {
            // This uses the same empty-range rule as Percentage, so every mark sits at 0% when Max
            // <= Min.
            if (Max <= Min)
                return "0%";
            // For example Min 0, Max 50 and a mark value 10 give 20%. Marks outside the range are
            // pinned to the edges rather than hidden.
            var percent = (markValue - Min) / (Max - Min) * 100;
            return FormattableString.Invariant($"{Math.Clamp(percent, 0, 100)}%");
        }

        /// <inheritdoc />
        public override async Task SetParametersAsync(ParameterView parameters)
        {
            // Se viene passato Text, impostiamo un valore fittizio (non usato se IsDisplayOnly)
            if (parameters.TryGetValue<double?>(nameof(Text), out var textValue) && textValue.HasValue)
            {
                // Impostiamo il valore interno senza generare ValueChanged
                this.Value = textValue.Value;
                // Non registriamo callback per evitare overhead
                this.ValueChanged = EventCallback.Factory.Create<double>(this, _ => { });
                // The expression names this slider's Value, which holds Text
                this.ValueExpression = () => Value;
            }
            // Value, ValueChanged and ValueExpression are set before base.SetParametersAsync so a
            // Text-only binding still satisfies the input base, which needs these three without a
            // real two-way binding.
            await base.SetParametersAsync(parameters);
        }

        /// <summary>
        /// Converte la stringa in double.
        /// </summary>
        protected override bool TryParseValueFromString(
            string? value,
            out double result,
            out string validationErrorMessage
        )
        {
            // The invariant culture matches the text the range input reports.
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                validationErrorMessage = string.Empty;
                return true;
            }
            // On failure result is reset to 0, but the base class reports the error message
            // instead of applying that 0.
            result = 0;
            validationErrorMessage = $"Il valore '{value}' non è un numero valido.";
            return false;
        }

        /// <inheritdoc />
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", ComputedContainerClass);
            builder.AddMultipleAttributes(2, BuildSliderAttributes());

            // The header row renders when there is a label, custom label content or a visible
            // value. LabelContent takes precedence over Label.
            if (!string.IsNullOrWhiteSpace(Label) || LabelContent != null || ShowValue)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", ComputedLabelClass);
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "flex items-center justify-between");

                builder.OpenElement(7, "div");
                if (LabelContent != null)
                {
                    builder.AddContent(8, LabelContent);
                }
                else if (!string.IsNullOrWhiteSpace(Label))
                {
                    builder.OpenElement(9, "span");
                    builder.AddContent(10, Label);
                    builder.CloseElement();

                    // The required asterisk is shown only with a plain Label, never with
                    // LabelContent.
                    if (Required)
                        builder.AddMarkupContent(11, "<span class=\"text-error-500 ml-0.5\">*</span>");
                }
                builder.CloseElement();

                if (ShowValue)
                {
                    builder.OpenElement(12, "span");
                    builder.AddAttribute(13, "class", "text-neutral-600 dark:text-neutral-400");
                    builder.AddContent(14, FormattedValue);
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(15, "div");
            // The group class is what activates the tooltip's group-hover opacity.
            builder.AddAttribute(16, "class", ComputedSliderContainerClass + " group");

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", ComputedTrackClass);

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", ComputedFilledTrackClass);
            builder.AddAttribute(21, "style", ComputedFilledTrackStyle);
            builder.CloseElement();

            builder.OpenElement(23, "input");
            builder.AddAttribute(24, "type", "range");
            builder.AddAttribute(25, "class", ComputedInputClass);
            builder.AddAttribute(26, "min", Min.ToString(CultureInfo.InvariantCulture));
            builder.AddAttribute(27, "max", Max.ToString(CultureInfo.InvariantCulture));
            builder.AddAttribute(28, "step", Step.ToString(CultureInfo.InvariantCulture));
            builder.AddAttribute(29, "value", DisplayValue.ToString(CultureInfo.InvariantCulture));
            // Display-only mode sets both disabled and readonly, in line with the guard in
            // HandleInput.
            builder.AddAttribute(30, "disabled", Disabled || ReadOnly || IsDisplayOnly);
            builder.AddAttribute(31, "readonly", ReadOnly || IsDisplayOnly);
            builder.AddAttribute(32, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleInput));
            builder.AddAttribute(33, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, e => OnFocus.InvokeAsync(e)));
            builder.AddAttribute(34, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, e => OnBlur.InvokeAsync(e)));
            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", ComputedThumbClass);
            builder.AddAttribute(37, "style", ComputedThumbStyle);
            if (ShowTooltip)
            {
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", ComputedTooltipClass);
                builder.AddContent(40, FormattedValue);
                builder.CloseElement();
            }
            builder.CloseElement();

            // Marks are positioned absolutely inside the slider container, below the track, one
            // per entry, in list order. An empty list renders nothing.
            if (Marks != null && Marks.Any())
            {
                foreach (var mark in Marks)
                {
                    // Every mark reuses sequence 41 in a loop without keys, so the diff matches
                    // marks by position when the list changes.
                    builder.OpenElement(41, "div");
                    builder.AddAttribute(42, "class", "absolute top-full mt-2 -translate-x-1/2");
                    builder.AddAttribute(43, "style", "left: " + GetMarkPosition(mark.Value));
                    builder.AddMarkupContent(44, "<div class=\"w-0.5 h-2 bg-neutral-400 mx-auto mb-1\"></div>");
                    if (!string.IsNullOrWhiteSpace(mark.Label))
                    {
                        builder.OpenElement(45, "div");
                        builder.AddAttribute(46, "class", "text-xs text-neutral-600 whitespace-nowrap");
                        builder.AddContent(47, mark.Label);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Rappresenta un mark (segnalino) sullo slider.
    /// </summary>
    public class SliderMark
    {
        /// <summary>
        /// Valore del mark.
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// Label del mark (opzionale).
        /// </summary>
        public string? Label { get; set; }
    }
}
