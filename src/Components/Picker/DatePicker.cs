using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Icon;
using RalvoVio.UI.Components.Form;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace RalvoVio.UI.Components.Picker;

/// <summary>
/// Componente DatePicker per la selezione di date.
/// Supporta tipi DateTime e DateTime?.
/// </summary>
public class DatePicker<TValue> : PickerBase<TValue>
{
    // ============================================
    // PARAMETRI
    // ============================================
    
    /// <summary>
    /// Primo giorno della settimana (default: Lunedi).
    /// </summary>
    [Parameter]
    public DayOfWeek FirstDayOfWeek { get; set; } = DayOfWeek.Monday;

    /// <summary>
    /// Data minima selezionabile.
    /// </summary>
    [Parameter]
    public DateTime? MinDate { get; set; }

    /// <summary>
    /// Data massima selezionabile.
    /// </summary>
    [Parameter]
    public DateTime? MaxDate { get; set; }

    /// <summary>
    /// Formato di visualizzazione della data.
    /// Default: "dd/MM/yyyy" (formato italiano)
    /// </summary>
    [Parameter]
    public string DateFormat { get; set; } = "dd/MM/yyyy";

    /// <summary>
    /// Culture da utilizzare per formattazione.
    /// Default: CultureInfo.CurrentCulture
    /// </summary>
    [Parameter]
    public CultureInfo? Culture { get; set; }

    /// <summary>
    /// Range di anni visualizzabili nella vista Month/Year.
    /// Default: 10 (mostra 10 anni prima e dopo l'anno corrente)
    /// </summary>
    [Parameter]
    public int YearRange { get; set; } = 10;

    // ============================================
    // STATO INTERNO
    // ============================================
    
    private DateTime _displayMonth;
    private string _inputText = string.Empty;
    private ViewMode _currentView = ViewMode.Calendar;

    /// <summary>
    /// Mese attualmente visualizzato nel calendario.
    /// </summary>
    private DateTime DisplayMonth
    {
        get => _displayMonth;
        // Every assignment is normalised to day 1 of the month, so AddMonths, SelectMonth and
        // SelectYear never land on a missing day. For example, Jan 31 plus one month would
        // otherwise clamp to Feb 28 and drift on later steps.
        set => _displayMonth = new DateTime(value.Year, value.Month, 1);
    }

    // ============================================
    // LIFECYCLE
    // ============================================
    
    /// <inheritdoc />
    protected override void OnInitialized()
    {
        base.OnInitialized();
        
        // Imposta formato di default se non specificato
        if (string.IsNullOrWhiteSpace(Format))
        {
            // The base Format wins when supplied. DateFormat is only a fallback and is read once,
            // at initialization.
            Format = DateFormat;
        }
        
        // Imposta mese visualizzato
        DisplayMonth = GetDateTimeValue() ?? DateTime.Today;
        
        // Sincronizza testo input
        SyncInputText();
    }

    /// <inheritdoc />
    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // Only a changed value or Text re-syncs, so a parent re-render keeps text typed but not
        // yet committed by blur.
        if (DisplayText != _syncedText)
            SyncInputText();
    }

    // ============================================
    // CONVERSIONE E PARSING
    // ============================================
    
    /// <summary>
    /// Converte CurrentValue in DateTime?.
    /// </summary>
    private DateTime? GetDateTimeValue()
    {
        if (CurrentValue is null)
        {
            return null;
        }
        
        // For any TValue other than DateTime or DateTime?, this returns null, so the component
        // then behaves as if empty.
        if (typeof(TValue) == typeof(DateTime))
        {
            return (DateTime)(object)CurrentValue;
        }
        else if (typeof(TValue) == typeof(DateTime?))
        {
            return (DateTime?)(object)CurrentValue;
        }
        
        return null;
    }

    /// <summary>
    /// Verifica se il valore corrente ha una data valida.
    /// </summary>
    protected bool HasValue()
    {
        if (CurrentValue is null)
        {
            return false;
        }
        
        if (typeof(TValue) == typeof(DateTime))
        {
            return true;
        }
        else if (typeof(TValue) == typeof(DateTime?))
        {
            // A boxed DateTime? with no value is already null at the check above, so this line
            // only sees the case where a value is present.
            return ((DateTime?)(object)CurrentValue).HasValue;
        }
        
        return false;
    }

    /// <summary>
    /// Formatta un valore DateTime per la visualizzazione nell'input.
    /// </summary>
    protected override string FormatValue(TValue value)
    {
        if (value is null)
        {
            return string.Empty;
        }
        
        DateTime? dateValue = null;
        if (typeof(TValue) == typeof(DateTime))
        {
            dateValue = (DateTime)(object)value;
        }
        else if (typeof(TValue) == typeof(DateTime?))
        {
            dateValue = (DateTime?)(object)value;
        }
        
        if (!dateValue.HasValue)
        {
            return string.Empty;
        }
        
        var culture = Culture ?? CultureInfo.CurrentCulture;
        return dateValue.Value.ToString(Format, culture);
    }

    /// <summary>
    /// Tenta di parse un valore stringa in TValue.
    /// </summary>
    protected override bool TryParseValueFromString(
        string value, 
        out TValue result, 
        out string validationErrorMessage)
    {
        // Handle null/empty
        if (string.IsNullOrWhiteSpace(value))
        {
            // An empty input means "no value" for DateTime?, but it is a validation error for
            // plain DateTime, which cannot hold null.
            if (typeof(TValue) == typeof(DateTime?))
            {
                result = (TValue)(object)null!;
                validationErrorMessage = string.Empty;
                return true;
            }
            else
            {
                result = default!;
                validationErrorMessage = "Il campo è obbligatorio";
                return false;
            }
        }
        
        var culture = Culture ?? CultureInfo.CurrentCulture;
        
        // The text must match Format exactly in the resolved culture. With DateTimeStyles.None,
        // leading or trailing spaces make the parse fail.
        if (DateTime.TryParseExact(
            value,
            Format,
            culture,
            DateTimeStyles.None,
            out var dateTime))
        {
            if (typeof(TValue) == typeof(DateTime))
            {
                result = (TValue)(object)dateTime;
            }
            else if (typeof(TValue) == typeof(DateTime?))
            {
                result = (TValue)(object)dateTime;
            }
            else
            {
                // Any TValue other than DateTime or DateTime? is rejected here even after a
                // successful parse.
                result = default!;
                validationErrorMessage = "Tipo non supportato";
                return false;
            }
            
            validationErrorMessage = string.Empty;
            return true;
        }
        
        result = default!;
        validationErrorMessage = $"Il formato deve essere: {Format}";
        return false;
    }

    // ============================================
    // GESTIONE DATA
    // ============================================
    
    /// <summary>
    /// Seleziona una data dal calendario.
    /// </summary>
    protected async Task SelectDateAsync(DateTime date)
    {
        // Verifica se la data è disabilitata
        if (IsDateDisabled(date))
        {
            return;
        }
        
        TValue newValue;
        
        if (typeof(TValue) == typeof(DateTime))
        {
            newValue = (TValue)(object)date;
        }
        else if (typeof(TValue) == typeof(DateTime?))
        {
            newValue = (TValue)(object)date;
        }
        else
        {
            return;
        }
        
        // The value is committed before the dropdown closes, so the close happens with the new
        // value already in place. The text follows it here too, as no parent re-render does so
        // for an unbound picker.
        await HandleValueChangeAsync(newValue);
        SyncInputText();
        await CloseDropdownAsync();
    }

    /// <summary>
    /// Mostra il mese precedente.
    /// </summary>
    protected void PreviousMonth()
    {
        DisplayMonth = DisplayMonth.AddMonths(-1);
    }

    /// <summary>
    /// Mostra il mese successivo.
    /// </summary>
    protected void NextMonth()
    {
        DisplayMonth = DisplayMonth.AddMonths(1);
    }

    /// <summary>
    /// Torna alla data odierna.
    /// </summary>
    protected void GoToToday()
    {
        // This only moves the visible month. It does not select today as the value.
        DisplayMonth = DateTime.Today;
    }

    // ============================================
    // CALENDARIO - HELPER
    // ============================================
    
    /// <summary>
    /// Verifica se una data è disabilitata.
    /// </summary>
    protected bool IsDateDisabled(DateTime date)
    {
        // Only the date part of MinDate and MaxDate counts, so a bound with a time of day still
        // allows that whole day. Calendar cells are midnight values, so both bounds are inclusive.
        if (MinDate.HasValue && date < MinDate.Value.Date)
        {
            return true;
        }
        
        if (MaxDate.HasValue && date > MaxDate.Value.Date)
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Verifica se una data è la selezionata.
    /// </summary>
    protected bool IsSelectedDate(DateTime date)
    {
        var dateTimeValue = GetDateTimeValue();
        return dateTimeValue.HasValue && date.Date == dateTimeValue.Value.Date;
    }

    /// <summary>
    /// Verifica se una data è oggi.
    /// </summary>
    protected bool IsToday(DateTime date)
    {
        return date.Date == DateTime.Today;
    }

    /// <summary>
    /// Genera la lista dei giorni da mostrare nel calendario.
    /// </summary>
    protected IEnumerable<DateTime> GetCalendarDays()
    {
        var firstDay = new DateTime(DisplayMonth.Year, DisplayMonth.Month, 1);
        
        // Trova il primo giorno della settimana da mostrare
        var startDay = firstDay;
        // Steps back at most six days to reach the configured first weekday. For example, if the
        // 1st is a Wednesday and the week starts on Monday, the grid opens two days earlier.
        while (startDay.DayOfWeek != FirstDayOfWeek)
        {
            startDay = startDay.AddDays(-1);
        }
        
        // Mostra sempre 6 settimane (42 giorni) per mantenere layout consistente
        for (int i = 0; i < 42; i++)
        {
            // 42 cells always cover a whole month. The worst case is 6 leading days plus 31 days,
            // which is 37, so the trailing cells spill into the next month.
            yield return startDay.AddDays(i);
        }
    }

    /// <summary>
    /// Genera i nomi dei giorni della settimana per l'header.
    /// </summary>
    protected IEnumerable<string> GetWeekDayNames()
    {
        var culture = Culture ?? CultureInfo.CurrentCulture;
        var dayNames = culture.DateTimeFormat.AbbreviatedDayNames;
        
        // Riordina in base al FirstDayOfWeek
        int firstDayIndex = (int)FirstDayOfWeek;
        for (int i = 0; i < 7; i++)
        {
            // AbbreviatedDayNames is indexed Sunday = 0, the same order as the DayOfWeek enum, so
            // the modulo rotates the names to start at FirstDayOfWeek. For example, with Monday =
            // 1 the indices are 1,2,3,4,5,6,0.
            int dayIndex = (firstDayIndex + i) % 7;
            yield return dayNames[dayIndex];
        }
    }

    /// <summary>
    /// Ottiene il nome del mese e anno corrente.
    /// </summary>
    protected string GetMonthYearText()
    {
        var culture = Culture ?? CultureInfo.CurrentCulture;
        return DisplayMonth.ToString("MMMM yyyy", culture);
    }

    // ============================================
    // CSS CLASSES
    // ============================================
    
    /// <summary>
    /// Ottiene la CSS class per un giorno nel calendario.
    /// </summary>
    protected string GetDayClass(DateTime day)
    {
        // This compares only the month number, which is enough because the grid spans at most
        // three consecutive months. December and January still differ.
        bool isCurrentMonth = day.Month == DisplayMonth.Month;
        bool isDisabled = IsDateDisabled(day);
        bool isSelected = IsSelectedDate(day);
        bool isToday = IsToday(day);
        
        return new CssBuilder()
            .AddClass("text-center py-2 rounded-md cursor-pointer transition-all duration-150")
            .AddClass("text-neutral-900 dark:text-neutral-100", isCurrentMonth && !isSelected)
            .AddClass("text-neutral-400 dark:text-neutral-600", !isCurrentMonth)
            .AddClass("opacity-50 cursor-not-allowed", isDisabled)
            .AddClass("hover:bg-primary-50 dark:hover:bg-primary-950", !isDisabled && !isSelected)
            .AddClass("bg-primary-600 text-white hover:bg-primary-700", isSelected)
            .AddClass("ring-1 ring-primary-500 dark:ring-primary-400", isToday && !isSelected)
            .Build();
    }

    // ============================================
    // GESTIONE INPUT
    // ============================================
    
    /// <inheritdoc />
    protected override async Task ClearValueAsync()
    {
        await base.ClearValueAsync();
        SyncInputText();
    }

    /// <summary>
    /// Sincronizza il testo dell'input con il valore corrente.
    /// </summary>
    private void SyncInputText()
    {
        // It replaces whatever text is in the input with the display-only Text, the formatted
        // current value, or empty text when there is no value.
        _inputText = _syncedText = DisplayText;
    }

    private string? _syncedText;

    /// <summary>
    /// Gestisce il cambiamento del testo nell'input.
    /// </summary>
    protected void HandleInputChange(ChangeEventArgs e)
    {
        _inputText = e.Value?.ToString() ?? string.Empty;
    }

    /// <summary>
    /// Gestisce il blur dell'input (quando l'utente perde il focus).
    /// </summary>
    protected override async Task CommitInputTextAsync()
    {
        // Text the user did not change is not re-parsed, so a blur alone changes nothing.
        if (_inputText == DisplayText)
        {
            return;
        }

        // For non-nullable TValue, an empty input leaves the stored value unchanged, and the text
        // goes back to it.
        if (string.IsNullOrWhiteSpace(_inputText))
        {
            // Input vuoto - imposta null solo se TValue è nullable
            if (typeof(TValue) == typeof(DateTime?))
            {
                await HandleValueChangeAsync((TValue)(object)null!);
            }
            else
            {
                SyncInputText();
            }
            return;
        }
        
        // A typed date outside MinDate/MaxDate is refused like a disabled calendar day.
        if (TryParseValueFromString(_inputText, out var result, out var error)
            && !IsDateDisabled(((DateTime)(object)result!).Date))
        {
            await HandleValueChangeAsync(result);
            
            // Aggiorna il mese visualizzato
            // Moves the calendar to the month of the value just committed, so reopening the
            // dropdown shows it.
            DisplayMonth = GetDateTimeValue() ?? DateTime.Today;
        }
        else
        {
            // Ripristina valore precedente
            SyncInputText();
        }
    }

    // ============================================
    // MONTH/YEAR VIEW
    // ============================================

    /// <summary>
    /// Alterna tra vista Calendar e MonthYear.
    /// </summary>
    protected void ToggleMonthYearView()
    {
        _currentView = _currentView == ViewMode.Calendar 
            ? ViewMode.MonthYear 
            : ViewMode.Calendar;
    }

    /// <summary>
    /// Torna alla vista Calendar.
    /// </summary>
    protected void BackToCalendar()
    {
        _currentView = ViewMode.Calendar;
    }

    /// <summary>
    /// Ottiene tutti i nomi dei mesi nella culture corrente.
    /// </summary>
    protected IEnumerable<(int Month, string Name)> GetMonthNames()
    {
        var culture = Culture ?? CultureInfo.CurrentCulture;
        for (int i = 1; i <= 12; i++)
        {
            yield return (i, culture.DateTimeFormat.GetMonthName(i));
        }
    }

    /// <summary>
    /// Ottiene il range di anni da mostrare.
    /// </summary>
    protected IEnumerable<int> GetYearRange()
    {
        int currentYear = DateTime.Today.Year;
        // A bound that is set replaces the YearRange window on that side. The other side still
        // uses today's year plus or minus YearRange, or, when that would pass the bound that is set,
        // YearRange years from the bound.
        int startYear = MinDate?.Year ?? (MaxDate?.Year < currentYear - YearRange ? MaxDate.Value.Year - YearRange : currentYear - YearRange);
        int endYear = MaxDate?.Year ?? (MinDate?.Year > currentYear + YearRange ? MinDate.Value.Year + YearRange : currentYear + YearRange);
        
        // The count is endYear - startYear + 1 and must not be negative, or Enumerable.Range
        // throws. For example, today's year 2025 with YearRange 10 and no bounds gives 2015 to
        // 2035, which is 21 years; MaxDate in 1990 with no MinDate gives 1980 to 1990.
        return Enumerable.Range(startYear, endYear - startYear + 1);
    }

    /// <summary>
    /// Seleziona un mese e torna al calendario.
    /// </summary>
    protected void SelectMonth(int month)
    {
        DisplayMonth = new DateTime(DisplayMonth.Year, month, 1);
        // Picking a month returns to the calendar but changes only the visible month, not the
        // value.
        _currentView = ViewMode.Calendar;
    }

    /// <summary>
    /// Seleziona un anno.
    /// </summary>
    protected void SelectYear(int year)
    {
        // Unlike SelectMonth, this keeps the month/year view open so a month can be picked next.
        DisplayMonth = new DateTime(year, DisplayMonth.Month, 1);
    }

    /// <summary>
    /// Verifica se un mese/anno è quello selezionato.
    /// </summary>
    protected bool IsSelectedMonthYear(int month, int year)
    {
        // Compares against the displayed month, not the selected value.
        return DisplayMonth.Month == month && DisplayMonth.Year == year;
    }

    // ============================================
    // RENDERING
    // ============================================

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so the renderer can match elements between renders.
        // They must stay constant per source location and must not be computed. Gaps between them
        // are harmless.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", ComputedContainerClass);
        // Stores the container element reference in the base class on each render.
        builder.AddElementReferenceCapture(3, element => ContainerRef = element);

        // Etichetta
        if (!string.IsNullOrWhiteSpace(Label))
        {
            builder.OpenComponent<Form.Label>(4);
            builder.AddComponentParameter(5, "For", InputId);
            builder.AddComponentParameter(6, "Text", Label);
            builder.AddComponentParameter(7, "Required", Required);
            builder.AddComponentParameter(8, "Class", "mb-1.5");
            builder.CloseComponent();
        }

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "relative");

        // Icona iniziale
        if (IconStartFragment != null)
        {
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "absolute left-3 top-1/2 -translate-y-1/2 pointer-events-none");
            builder.AddContent(13, IconStartFragment);
            builder.CloseElement();
        }
        else if (!string.IsNullOrWhiteSpace(IconStart))
        {
            builder.OpenElement(14, "span");
            builder.AddAttribute(15, "class", "absolute left-3 top-1/2 -translate-y-1/2 pointer-events-none");
            builder.AddContent(16, IconStart);
            builder.CloseElement();
        }

        // Input testuale
        builder.OpenElement(17, "input");
        builder.AddAttribute(18, "id", InputId);
        builder.AddAttribute(19, "type", "text");
        builder.AddAttribute(20, "class", ComputedInputClass);
        builder.AddAttribute(21, "value", _inputText);
        builder.AddAttribute(22, "placeholder", Placeholder);
        // Display-only mode renders the input as disabled, just like Disabled.
        builder.AddAttribute(23, "disabled", Disabled || IsDisplayOnly);
        builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenDropdownAsync));
        builder.AddAttribute(25, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleInputChange));
        builder.AddAttribute(26, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, HandleInputFocusAsync));
        builder.AddAttribute(27, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, HandleInputBlurAsync));
        // Keeps a click in the input from reaching ancestor elements. The same rule applies to
        // every dropdown button below, so interacting inside the dropdown does not bubble out of
        // it.
        builder.AddEventStopPropagationAttribute(28, "onclick", true);
        builder.AddAttribute(29, "aria-label", AriaLabel);
        builder.AddAttribute(30, "aria-describedby", AriaDescribedBy);
        builder.CloseElement();

        // Icone di validazione
        if (ShowValidationIcon && IsValid && ShouldShowValidationState)
        {
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", GetValidationIconClasses(true));
            builder.OpenComponent<Icon.Icon>(33);
            builder.AddComponentParameter(34, "Name", IconName.CheckCircle);
            builder.AddComponentParameter(35, "Class", "w-5 h-5 text-success-500");
            builder.CloseComponent();
            builder.CloseElement();
        }

        if (ShowValidationIcon && IsInvalid && ShouldShowValidationState)
        {
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", GetValidationIconClasses(false));
            builder.OpenComponent<Icon.Icon>(38);
            builder.AddComponentParameter(39, "Name", IconName.XCircle);
            builder.AddComponentParameter(40, "Class", "w-5 h-5 text-error-500");
            builder.CloseComponent();
            builder.CloseElement();
        }

        // Pulsante di cancellazione
        if (Clearable && HasValue() && !Disabled && !ReadOnly && !IsDisplayOnly)
        {
            builder.OpenElement(41, "button");
            builder.AddAttribute(42, "type", "button");
            // Left of the validation icon (right-3) when one is shown, so the icon does not cover it.
            builder.AddAttribute(43, "class", (ShowValidationIcon && ShouldShowValidationState ? "absolute right-10" : "absolute right-2") + " top-1/2 -translate-y-1/2 text-neutral-400 dark:text-neutral-500 hover:text-neutral-600 dark:hover:text-neutral-300");
            builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearValueAsync));
            builder.AddEventStopPropagationAttribute(45, "onclick", true);
            builder.AddMarkupContent(46, "<svg class=\"w-4 h-4\" fill=\"currentColor\" viewBox=\"0 0 20 20\"><path fill-rule=\"evenodd\" d=\"M4.293 4.293a1 1 0 011.414 0L10 8.586l4.293-4.293a1 1 0 111.414 1.414L11.414 10l4.293 4.293a1 1 0 01-1.414 1.414L10 11.414l-4.293 4.293a1 1 0 01-1.414-1.414L8.586 10 4.293 5.707a1 1 0 010-1.414z\" clip-rule=\"evenodd\"></path></svg>");
            builder.CloseElement();
        }

        // Icona finale
        if (IconEndFragment != null)
        {
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "absolute right-3 top-1/2 -translate-y-1/2 pointer-events-none");
            builder.AddContent(49, IconEndFragment);
            builder.CloseElement();
        }
        else if (!string.IsNullOrWhiteSpace(IconEnd))
        {
            builder.OpenElement(50, "span");
            builder.AddAttribute(51, "class", "absolute right-3 top-1/2 -translate-y-1/2 pointer-events-none");
            builder.AddContent(52, IconEnd);
            builder.CloseElement();
        }

        // Dropdown
        if (IsOpen)
        {
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", ComputedDropdownClass);
            builder.AddAttribute(55, "style", ComputedDropdownStyle);
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "p-4");

            // The dropdown shows exactly one of the two views, depending on _currentView.
            if (_currentView == ViewMode.Calendar)
            {
                BuildCalendarView(builder);
            }
            else
            {
                BuildMonthYearView(builder);
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Costruisce la vista calendario del dropdown.
    /// </summary>
    private void BuildCalendarView(RenderTreeBuilder builder)
    {
        // Header con navigazione
        builder.OpenElement(57, "div");
        builder.AddAttribute(58, "class", "flex items-center justify-between mb-4");

        builder.OpenElement(59, "button");
        builder.AddAttribute(60, "type", "button");
        builder.AddAttribute(61, "class", "p-1.5 hover:bg-neutral-100 dark:hover:bg-neutral-700 rounded-md transition-colors duration-150");
        builder.AddAttribute(62, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviousMonth));
        builder.AddEventStopPropagationAttribute(63, "onclick", true);
        builder.AddAttribute(64, "aria-label", "Mese precedente");
        builder.AddMarkupContent(65, "<svg class=\"w-5 h-5 text-neutral-600 dark:text-neutral-400\" fill=\"currentColor\" viewBox=\"0 0 20 20\"><path fill-rule=\"evenodd\" d=\"M12.707 5.293a1 1 0 010 1.414L9.414 10l3.293 3.293a1 1 0 01-1.414 1.414l-4-4a1 1 0 010-1.414l4-4a1 1 0 011.414 0z\" clip-rule=\"evenodd\"></path></svg>");
        builder.CloseElement();

        builder.OpenElement(67, "button");
        builder.AddAttribute(68, "type", "button");
        builder.AddAttribute(69, "class", "font-semibold text-neutral-900 dark:text-neutral-100 hover:bg-neutral-100 dark:hover:bg-neutral-700 px-3 py-1 rounded-md transition-colors duration-150");
        builder.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleMonthYearView));
        builder.AddEventStopPropagationAttribute(71, "onclick", true);
        builder.AddContent(72, GetMonthYearText());
        builder.AddMarkupContent(74, " <svg class=\"w-4 h-4 inline-block ml-1\" fill=\"currentColor\" viewBox=\"0 0 20 20\"><path fill-rule=\"evenodd\" d=\"M5.293 7.293a1 1 0 011.414 0L10 10.586l3.293-3.293a1 1 0 111.414 1.414l-4 4a1 1 0 01-1.414 0l-4-4a1 1 0 010-1.414z\" clip-rule=\"evenodd\"></path></svg>");
        builder.CloseElement();

        builder.OpenElement(76, "button");
        builder.AddAttribute(77, "type", "button");
        builder.AddAttribute(78, "class", "p-1.5 hover:bg-neutral-100 dark:hover:bg-neutral-700 rounded-md transition-colors duration-150");
        builder.AddAttribute(79, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextMonth));
        builder.AddEventStopPropagationAttribute(80, "onclick", true);
        builder.AddAttribute(81, "aria-label", "Mese successivo");
        builder.AddMarkupContent(82, "<svg class=\"w-5 h-5 text-neutral-600 dark:text-neutral-400\" fill=\"currentColor\" viewBox=\"0 0 20 20\"><path fill-rule=\"evenodd\" d=\"M7.293 14.707a1 1 0 010-1.414L10.586 10 7.293 6.707a1 1 0 011.414-1.414l4 4a1 1 0 010 1.414l-4 4a1 1 0 01-1.414 0z\" clip-rule=\"evenodd\"></path></svg>");
        builder.CloseElement();

        builder.CloseElement();

        // Nomi dei giorni della settimana
        builder.OpenElement(83, "div");
        builder.AddAttribute(84, "class", "grid grid-cols-7 gap-1 mb-2");
        foreach (var dayName in GetWeekDayNames())
        {
            builder.OpenElement(85, "div");
            builder.AddAttribute(86, "class", "text-center text-xs font-semibold text-neutral-600 dark:text-neutral-400 py-1");
            builder.AddContent(87, dayName);
            builder.CloseElement();
        }
        builder.CloseElement();

        // Griglia dei giorni
        builder.OpenElement(88, "div");
        builder.AddAttribute(89, "class", "grid grid-cols-7 gap-1");
        foreach (var day in GetCalendarDays())
        {
            bool isDisabled = IsDateDisabled(day);
            builder.OpenElement(90, "button");
            builder.AddAttribute(91, "type", "button");
            builder.AddAttribute(92, "class", GetDayClass(day));
            // The disabled attribute blocks clicks in the browser. SelectDateAsync checks again on
            // the server side of the handler.
            builder.AddAttribute(93, "disabled", isDisabled);
            // foreach gives each iteration its own day variable, so every button captures its own
            // date.
            builder.AddAttribute(94, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectDateAsync(day)));
            builder.AddEventStopPropagationAttribute(95, "onclick", true);
            builder.AddContent(96, day.Day);
            builder.CloseElement();
        }
        builder.CloseElement();

        // Pulsante "Oggi"
        builder.OpenElement(97, "div");
        builder.AddAttribute(98, "class", "mt-4 pt-3 border-t border-neutral-200 dark:border-neutral-700");
        builder.OpenElement(99, "button");
        builder.AddAttribute(100, "type", "button");
        builder.AddAttribute(101, "class", "w-full py-2 px-4 text-sm font-medium text-primary-600 dark:text-primary-400 hover:bg-primary-50 dark:hover:bg-primary-950 rounded-md transition-colors duration-150");
        builder.AddAttribute(102, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToToday));
        builder.AddEventStopPropagationAttribute(103, "onclick", true);
        builder.AddContent(104, "Oggi");
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Costruisce la vista di selezione mese/anno del dropdown.
    /// </summary>
    private void BuildMonthYearView(RenderTreeBuilder builder)
    {
        builder.OpenElement(105, "div");
        builder.AddAttribute(106, "class", "mb-4");

        // Pulsante "Indietro"
        builder.OpenElement(107, "button");
        builder.AddAttribute(108, "type", "button");
        builder.AddAttribute(109, "class", "flex items-center text-sm text-neutral-600 dark:text-neutral-400 hover:text-neutral-900 dark:hover:text-neutral-100 mb-3");
        builder.AddAttribute(110, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BackToCalendar));
        builder.AddEventStopPropagationAttribute(111, "onclick", true);
        builder.AddMarkupContent(112, "<svg class=\"w-4 h-4 mr-1\" fill=\"currentColor\" viewBox=\"0 0 20 20\"><path fill-rule=\"evenodd\" d=\"M12.707 5.293a1 1 0 010 1.414L9.414 10l3.293 3.293a1 1 0 01-1.414 1.414l-4-4a1 1 0 010-1.414l4-4a1 1 0 011.414 0z\" clip-rule=\"evenodd\"></path></svg> Indietro");
        builder.CloseElement();

        // Selezione anno
        builder.OpenElement(114, "div");
        builder.AddAttribute(115, "class", "mb-4");
        builder.AddMarkupContent(116, "<div class=\"text-xs font-semibold text-neutral-600 dark:text-neutral-400 mb-2\">Anno</div>");
        builder.OpenElement(117, "select");
        builder.AddAttribute(118, "class", "w-full px-3 py-2 border border-neutral-200 dark:border-neutral-700 rounded-md bg-white dark:bg-neutral-800 text-neutral-900 dark:text-neutral-100 focus:ring-2 focus:ring-primary-500 focus:border-primary-500");
        builder.AddAttribute(119, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, (ChangeEventArgs e) =>
            SelectYear(int.Parse(e.Value?.ToString() ?? DateTime.Today.Year.ToString()))));
        builder.AddEventStopPropagationAttribute(120, "onclick", true);
        foreach (var year in GetYearRange())
        {
            builder.OpenElement(121, "option");
            builder.AddAttribute(122, "value", year);
            // Marks the displayed year, not the selected value's year.
            builder.AddAttribute(123, "selected", year == DisplayMonth.Year);
            builder.AddContent(124, year);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        // Selezione mese
        builder.AddMarkupContent(126, "<div class=\"text-xs font-semibold text-neutral-600 dark:text-neutral-400 mb-2\">Mese</div>");
        builder.OpenElement(127, "div");
        builder.AddAttribute(128, "class", "grid grid-cols-3 gap-2");
        foreach (var (month, name) in GetMonthNames())
        {
            string monthClass = DisplayMonth.Month == month
                ? "px-3 py-2 text-sm rounded-md bg-primary-600 text-white cursor-pointer transition-colors duration-150"
                : "px-3 py-2 text-sm rounded-md bg-neutral-100 dark:bg-neutral-700 text-neutral-900 dark:text-neutral-100 hover:bg-neutral-200 dark:hover:bg-neutral-600 cursor-pointer transition-colors duration-150";

            builder.OpenElement(129, "button");
            builder.AddAttribute(130, "type", "button");
            builder.AddAttribute(131, "class", monthClass);
            builder.AddAttribute(132, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectMonth(month)));
            builder.AddEventStopPropagationAttribute(133, "onclick", true);
            // Shows at most the first three characters of the culture's full month name, and
            // shorter names are left whole.
            builder.AddContent(134, name.Substring(0, Math.Min(3, name.Length)));
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Modalità di visualizzazione del dropdown.
    /// </summary>
    private enum ViewMode
    {
        /// <summary>
        /// The dropdown opens in Calendar by default, and any month pick returns to it.
        /// </summary>
        Calendar,
        MonthYear
    }
}
