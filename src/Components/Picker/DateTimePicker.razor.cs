/*
 * A Blazor date-and-time picker bound to a DateTime or DateTime? value. The chosen day, hour,
 * minute and AM/PM are kept in separate fields. They are rebuilt from CurrentValue at start-up and
 * on every parameter update, and they are combined back into a value for HandleValueChangeAsync on
 * each pick. Typed text is buffered apart from these fields and parsed with Format and Culture
 * only on commit; if it is refused, the box is reset from DisplayText. DisplayMonth drives the
 * 42-day grid and the month/year view, while MinDateTime and MaxDateTime gate both day clicks and
 * whole values.
 */
using System.Globalization;
using RalvoVio.UI.Components.Form;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace RalvoVio.UI.Components.Picker;

public partial class DateTimePicker<TValue> : PickerBase<TValue>
{
    /// <summary>
    /// Primo giorno della settimana (default: Lunedì).
    /// </summary>
    [Parameter]
    public DayOfWeek FirstDayOfWeek { get; set; } = DayOfWeek.Monday;

    /// <summary>
    /// Data e ora minima selezionabili.
    /// </summary>
    [Parameter]
    public DateTime? MinDateTime { get; set; }

    /// <summary>
    /// Data e ora massima selezionabili.
    /// </summary>
    [Parameter]
    public DateTime? MaxDateTime { get; set; }

    /// <summary>
    /// Intervallo di minuti (default: 15).
    /// </summary>
    [Parameter]
    public int MinuteStep { get; set; } = 15;

    /// <summary>
    /// Mostra in formato 24 ore (default: true).
    /// </summary>
    [Parameter]
    public bool Use24HourFormat { get; set; } = true;

    /// <summary>
    /// Culture per la formattazione delle date.
    /// </summary>
    [Parameter]
    public CultureInfo? Culture { get; set; }

    /// <summary>
    /// Formato della data (es: "dd/MM/yyyy").
    /// </summary>
    [Parameter]
    public string DateFormat { get; set; } = "dd/MM/yyyy";

    /// <summary>
    /// Numero di anni prima e dopo l'anno corrente da mostrare (default: 10).
    /// </summary>
    [Parameter]
    public int YearRange { get; set; } = 10;

    /// <summary>
    /// Backing field for DisplayMonth; the property setter keeps it on the first day of a month.
    /// </summary>
    private DateTime _displayMonth;
    /// <summary>
    /// Every write is cut to the first of its month, for example 2025-03-17 becomes 2025-03-01.
    /// GetCalendarDays relies on this, and so do SelectMonth and SelectYear, which can then never
    /// build a day that does not exist in the target month.
    /// </summary>
    private DateTime DisplayMonth
    {
        get => _displayMonth;
        set => _displayMonth = new DateTime(value.Year, value.Month, 1);
    }

    private DateTime? SelectedDate { get; set; }
    /// <summary>
    /// Holds 0–23 in 24-hour mode and 1–12 in 12-hour mode, where SelectedPeriod supplies AM or PM;
    /// GetHours offers the same range.
    /// </summary>
    private int SelectedHour { get; set; }
    private int SelectedMinute { get; set; }
    private string SelectedPeriod { get; set; } = "AM";
    private string _inputText = string.Empty;
    private ViewMode _currentView = ViewMode.Calendar;

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Format is built only when the caller left it blank, and only here. Use24HourFormat set
        // false gives "dd/MM/yyyy hh:mm tt", and a later change of the flag does not rebuild it.
        if (string.IsNullOrWhiteSpace(Format))
        {
            Format = Use24HourFormat ? $"{DateFormat} HH:mm" : $"{DateFormat} hh:mm tt";
        }

        DisplayMonth = GetDateTimeValue() ?? DateTime.Today;
        InitializeSelectedDateTime();
        SyncInputText();
    }

    /// <summary>
    /// Runs on every parameter update, so the selected parts are reset from CurrentValue each
    /// time; the text box only when the value or Text changed, so a parent re-render keeps text
    /// typed but not yet committed. DisplayMonth is left alone, so browsing is kept.
    /// </summary>
    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        InitializeSelectedDateTime();
        if (DisplayText != _syncedText)
            SyncInputText();
    }

    /// <summary>
    /// Gives null both for an empty value and for any TValue other than DateTime or DateTime?, so
    /// callers fall back to today or now.
    /// </summary>
    private DateTime? GetDateTimeValue()
    {
        if (CurrentValue == null) return null;

        if (typeof(TValue) == typeof(DateTime)) return (DateTime)(object)CurrentValue;
        if (typeof(TValue) == typeof(DateTime?)) return (DateTime?)(object)CurrentValue;

        return null;
    }

    protected bool HasValue()
    {
        if (CurrentValue == null) return false;

        if (typeof(TValue) == typeof(DateTime)) return true;
        if (typeof(TValue) == typeof(DateTime?)) return ((DateTime?)(object)CurrentValue).HasValue;

        return false;
    }

    private void InitializeSelectedDateTime()
    {
        // With no value the parts default to the current time, so a first pick of a day commits
        // that day at the present hour and minute.
        var dateTime = GetDateTimeValue() ?? DateTime.Now;

        SelectedDate = dateTime.Date;

        if (Use24HourFormat)
        {
            SelectedHour = dateTime.Hour;
        }
        else
        {
            // Converts to 12-hour form: hour 0 becomes 12 AM, 12 stays 12 PM, and 13 becomes 1 PM.
            SelectedHour = dateTime.Hour % 12;
            if (SelectedHour == 0) SelectedHour = 12;
            SelectedPeriod = dateTime.Hour >= 12 ? "PM" : "AM";
        }

        SelectedMinute = dateTime.Minute;
    }

    protected override string FormatValue(TValue value)
    {
        if (value == null)
            return string.Empty;

        DateTime? dateValue = null;

        if (typeof(TValue) == typeof(DateTime))
            dateValue = (DateTime)(object)value;
        else if (typeof(TValue) == typeof(DateTime?))
            dateValue = (DateTime?)(object)value;

        if (!dateValue.HasValue)
            return string.Empty;

        var culture = Culture ?? CultureInfo.CurrentCulture;
        return dateValue.Value.ToString(Format, culture);
    }

    /// <summary>
    /// Blank text means null for DateTime? and a required-field error for DateTime; any other text
    /// must match Format exactly in Culture, or the current culture when none is set.
    /// </summary>
    protected override bool TryParseValueFromString(string value, out TValue result, out string validationErrorMessage)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            if (typeof(TValue) == typeof(DateTime?))
            {
                result = (TValue)(object)null!;
                validationErrorMessage = string.Empty;
                return true;
            }

            result = default!;
            validationErrorMessage = "Il campo è obbligatorio";
            return false;
        }

        var culture = Culture ?? CultureInfo.CurrentCulture;

        if (DateTime.TryParseExact(value, Format, culture, DateTimeStyles.None, out var parsedDateTime))
        {
            if (typeof(TValue) == typeof(DateTime))
            {
                result = (TValue)(object)parsedDateTime;
            }
            else if (typeof(TValue) == typeof(DateTime?))
            {
                result = (TValue)(object)parsedDateTime;
            }
            else
            {
                result = default!;
                validationErrorMessage = "Tipo non supportato";
                return false;
            }

            validationErrorMessage = string.Empty;
            return true;
        }

        result = default!;
        validationErrorMessage = "Il formato deve essere: " + Format;
        return false;
    }

    // Methods for picker logic
    protected void SelectDate(DateTime date)
    {
        // Only the date part is checked here; times outside the limits on an edge day are rejected
        // later, in UpdateDateTimeValue.
        if (IsDateDisabled(date)) return;

        SelectedDate = date;
        UpdateDateTimeValue();
    }

    protected void SelectHour(int hour)
    {
        SelectedHour = hour;
        UpdateDateTimeValue();
    }

    protected void SelectMinute(int minute)
    {
        SelectedMinute = minute;
        UpdateDateTimeValue();
    }

    protected void SelectPeriod(string period)
    {
        SelectedPeriod = period;
        UpdateDateTimeValue();
    }

    /// <summary>
    /// Merges the separate parts into one value, with seconds always zero, and does nothing while
    /// no day is selected.
    /// </summary>
    private void UpdateDateTimeValue()
    {
        if (!SelectedDate.HasValue) return;

        var hour = SelectedHour;
        if (!Use24HourFormat)
        {
            // Example: 12 PM gives 12, 3 PM gives 15, and 12 AM gives 0.
            if (SelectedPeriod == "PM" && SelectedHour != 12)
                hour = SelectedHour + 12;
            else if (SelectedPeriod == "AM" && SelectedHour == 12)
                hour = 0;
        }

        var newDateTime = new DateTime(
            SelectedDate.Value.Year,
            SelectedDate.Value.Month,
            SelectedDate.Value.Day,
            hour,
            SelectedMinute,
            0
        );

        // An out-of-range result commits nothing, but the Selected fields keep the new pick until
        // InitializeSelectedDateTime resets them.
        if (IsDateTimeDisabled(newDateTime)) return;

        if (typeof(TValue) == typeof(DateTime))
        {
            _ = HandleValueChangeAsync((TValue)(object)newDateTime);
        }
        else if (typeof(TValue) == typeof(DateTime?))
        {
            _ = HandleValueChangeAsync((TValue)(object)newDateTime);
        }
        // The text follows the new value, as no parent re-render does so for an unbound picker.
        SyncInputText();
    }

    /// <summary>
    /// Each pick has already committed its value, so applying only closes the dropdown.
    /// </summary>
    protected async Task ApplyDateTimeAsync()
    {
        await CloseDropdownAsync();
    }

    protected void PreviousMonth()
    {
        DisplayMonth = DisplayMonth.AddMonths(-1);
    }

    protected void NextMonth()
    {
        DisplayMonth = DisplayMonth.AddMonths(1);
    }

    /// <summary>
    /// Keeps the selected hour and minute and moves the value to today at that time.
    /// </summary>
    protected void GoToToday()
    {
        DisplayMonth = DateTime.Today;
        SelectedDate = DateTime.Today;
        UpdateDateTimeValue();
    }

    protected bool IsDateDisabled(DateTime date)
    {
        // Compares dates only, so with MinDateTime at 2025-03-10 14:00 the 10th stays clickable,
        // while IsDateTimeDisabled refuses 10:00 on that day.
        if (MinDateTime.HasValue && date.Date < MinDateTime.Value.Date)
            return true;

        if (MaxDateTime.HasValue && date.Date > MaxDateTime.Value.Date)
            return true;

        return false;
    }

    protected bool IsDateTimeDisabled(DateTime dateTime)
    {
        if (MinDateTime.HasValue && dateTime < MinDateTime.Value)
            return true;

        if (MaxDateTime.HasValue && dateTime > MaxDateTime.Value)
            return true;

        return false;
    }

    protected bool IsSelectedDate(DateTime date)
    {
        return SelectedDate.HasValue && date.Date == SelectedDate.Value.Date;
    }

    protected bool IsToday(DateTime date)
    {
        return date.Date == DateTime.Today;
    }

    /// <summary>
    /// Steps back from the first of DisplayMonth to FirstDayOfWeek and then yields six full weeks.
    /// Example: March 2025 starts on a Saturday, so with Monday first the grid runs from 24
    /// February to 6 April.
    /// </summary>
    protected IEnumerable<DateTime> GetCalendarDays()
    {
        var firstDayOfMonth = DisplayMonth;
        var startDay = firstDayOfMonth;

        while (startDay.DayOfWeek != FirstDayOfWeek)
        {
            startDay = startDay.AddDays(-1);
        }

        for (int i = 0; i < 42; i++)
        {
            yield return startDay.AddDays(i);
        }
    }

    protected IEnumerable<string> GetWeekDayNames()
    {
        var culture = Culture ?? CultureInfo.CurrentCulture;
        // AbbreviatedDayNames is indexed like DayOfWeek, with Sunday at 0. It is rotated so that a
        // Monday start yields indices 1 to 6 and then 0.
        var dayNames = culture.DateTimeFormat.AbbreviatedDayNames;

        var firstDayIndex = (int)FirstDayOfWeek;
        for (int i = 0; i < 7; i++)
        {
            var index = (firstDayIndex + i) % 7;
            yield return dayNames[index];
        }
    }

    protected string GetMonthYearText()
    {
        var culture = Culture ?? CultureInfo.CurrentCulture;
        return DisplayMonth.ToString("MMMM yyyy", culture);
    }

    protected IEnumerable<int> GetHours()
    {
        if (Use24HourFormat)
        {
            return Enumerable.Range(0, 24);
        }
        else
        {
            return Enumerable.Range(1, 12);
        }
    }

    /// <summary>
    /// Counts from zero by MinuteStep: 15 gives 0, 15, 30 and 45, and 25 gives 0, 25 and 50.
    /// </summary>
    protected IEnumerable<int> GetMinutes()
    {
        var minutes = new List<int>();
        for (int i = 0; i < 60; i += MinuteStep)
        {
            minutes.Add(i);
        }
        return minutes;
    }

    /// <inheritdoc />
    protected override async Task ClearValueAsync()
    {
        await base.ClearValueAsync();
        SyncInputText();
    }

    private void SyncInputText()
    {
        // _syncedText records which DisplayText the box last matched, so OnParametersSet can tell
        // a new value from a plain re-render.
        _inputText = _syncedText = DisplayText;
    }

    private string? _syncedText;

    /// <summary>
    /// Only buffers the text; nothing is parsed or committed until CommitInputTextAsync.
    /// </summary>
    protected void HandleInputChange(ChangeEventArgs e)
    {
        _inputText = e.Value?.ToString() ?? string.Empty;
    }

    protected override async Task CommitInputTextAsync()
    {
        // Text the user did not change is not re-parsed, so a blur alone keeps the time and seconds.
        if (_inputText == DisplayText) return;

        // Clearing the box sets null only on a nullable binding.
        if (string.IsNullOrWhiteSpace(_inputText))
        {
            if (typeof(TValue) == typeof(DateTime?))
            {
                await HandleValueChangeAsync((TValue)(object)null!);
            }
            else
            {
                // A non-nullable value stays, and the text goes back to it.
                SyncInputText();
            }
            return;
        }

        // A typed value outside MinDateTime/MaxDateTime is refused as the lists refuse it.
        if (TryParseValueFromString(_inputText, out var parsed, out _)
            && !IsDateTimeDisabled((DateTime)(object)parsed!))
        {
            // After a typed value is accepted, the calendar jumps to its month and the list
            // selections are rebuilt from it.
            await HandleValueChangeAsync(parsed);
            DisplayMonth = GetDateTimeValue() ?? DateTime.Today;
            InitializeSelectedDateTime();
        }
        else
        {
            // Ripristina il valore precedente se il parsing fallisce
            SyncInputText();
        }
    }

    protected void ToggleMonthYearView()
    {
        // Switches between the day grid and the month/year lists; DisplayMonth is kept either way.
        _currentView = _currentView == ViewMode.Calendar ? ViewMode.MonthYear : ViewMode.Calendar;
    }

    protected void BackToCalendar()
    {
        _currentView = ViewMode.Calendar;
    }

    protected IEnumerable<(int Value, string Name)> GetMonthNames()
    {
        var culture = Culture ?? CultureInfo.CurrentCulture;

        for (int month = 1; month <= 12; month++)
        {
            // Yields full month names with their numbers 1–12, which SelectMonth takes.
            yield return (month, culture.DateTimeFormat.GetMonthName(month));
        }
    }

    protected IEnumerable<int> GetYearRange()
    {
        var currentYear = DateTime.Today.Year;
        // Limits take priority over YearRange. Example: in 2025 with no limits and range 10, the
        // list is 2015..2035. If the year on display lies outside the list, no option is marked
        // selected. A side without a limit counts YearRange
        // from the limit that is set when today's window would pass it.
        var startYear = MinDateTime?.Year ?? (MaxDateTime?.Year < currentYear - YearRange ? MaxDateTime.Value.Year - YearRange : currentYear - YearRange);
        // Example in 2025 with range 10 and MinDateTime in 2040 and no maximum: the start year is
        // 2040, and since 2040 is past 2035 the end year is 2050.
        var endYear = MaxDateTime?.Year ?? (MinDateTime?.Year > currentYear + YearRange ? MinDateTime.Value.Year + YearRange : currentYear + YearRange);

        for (int year = startYear; year <= endYear; year++)
        {
            yield return year;
        }
    }

    /// <summary>
    /// Picking a month finishes the month/year view and returns to the grid. SelectYear stays in
    /// that view so a month can be picked next.
    /// </summary>
    protected void SelectMonth(int month)
    {
        DisplayMonth = new DateTime(DisplayMonth.Year, month, 1);
        _currentView = ViewMode.Calendar;
    }

    protected void SelectYear(int year)
    {
        DisplayMonth = new DateTime(year, DisplayMonth.Month, 1);
    }

    /// <summary>
    /// Chooses between the day grid and the month/year lists; ToggleMonthYearView, BackToCalendar
    /// and SelectMonth switch between the two.
    /// </summary>
    private enum ViewMode
    {
        Calendar = 0,
        MonthYear = 1
    }
}
