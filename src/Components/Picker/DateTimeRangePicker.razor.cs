using RalvoVio.UI.Components;
using RalvoVio.UI.Components.Form;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace RalvoVio.UI.Components.Picker;

public partial class DateTimeRangePicker : RangePickerBase<DateTime>
{
    [Parameter] public DateTime? MinDateTime { get; set; }
    [Parameter] public DateTime? MaxDateTime { get; set; }
    [Parameter] public DayOfWeek FirstDayOfWeek { get; set; } = DayOfWeek.Monday;
    [Parameter] public CultureInfo? Culture { get; set; }
    [Parameter] public int MinuteStep { get; set; } = 15;
    [Parameter] public bool Use24HourFormat { get; set; } = true;
    [Parameter] public string DateFormat { get; set; } = "dd/MM/yyyy";
    [Parameter] public int YearRange { get; set; } = 10;

    private DateTime _displayMonth;
    private CalendarViewMode _calendarView = CalendarViewMode.Calendar;

    private DateTime DisplayMonth
    {
        get => _displayMonth;
        // Always normalised to the first of the month. GetCalendarDays walks back from this day,
        // and SelectYear/SelectMonth rely on day 1 existing in every month.
        set => _displayMonth = new DateTime(value.Year, value.Month, 1);
    }

    // Internal state for sequential selection
    private DateTime? SelectedStartDate { get; set; }
    private int StartHour { get; set; }
    private int StartMinute { get; set; }
    private string StartPeriod { get; set; } = "AM";

    private DateTime? SelectedEndDate { get; set; }
    private int EndHour { get; set; }
    private int EndMinute { get; set; }
    private string EndPeriod { get; set; } = "PM";

    private string _inputText = string.Empty;

    // Calendar view: day grid or month/year selection
    private enum CalendarViewMode
    {
        Calendar,
        MonthYear
    }

    // Track which input we're editing: Start or End
    private enum SelectionMode
    {
        StartDate,
        StartTime,
        EndDate,
        EndTime
    }

    private SelectionMode CurrentMode { get; set; } = SelectionMode.StartDate;

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Build format string based on hour format and date format
        if (string.IsNullOrWhiteSpace(Format))
        {
            Format = Use24HourFormat
                ? $"{DateFormat} HH:mm"
                : $"{DateFormat} hh:mm tt";
        }

        // Initialize display month - start with value if exists, otherwise today
        DisplayMonth = Start ?? DateTime.Today;

        // Initialize start/end datetime and state
        InitializeSelectedDateTimes();
        SyncInputText();
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // Re-sync state if parameters change externally; the text only when the range changed, so
        // a parent re-render keeps text typed but not yet committed.
        InitializeSelectedDateTimes();
        if (FormatRange() != _syncedText)
            SyncInputText();
    }

    private void InitializeSelectedDateTimes()
    {
        // With no bound value, the pickers default to now and to one hour later. These defaults
        // only fill the pickers and are not written back to Start or End.
        var startValue = Start ?? DateTime.Now;
        var endValue = End ?? DateTime.Now.AddHours(1);

        SelectedStartDate = startValue.Date;
        SelectedEndDate = endValue.Date;

        // Initialize hour and minute pickers
        if (Use24HourFormat)
        {
            StartHour = startValue.Hour;
            EndHour = endValue.Hour;
        }
        else
        {
            StartHour = startValue.Hour % 12;
            if (StartHour == 0) StartHour = 12;
            StartPeriod = startValue.Hour >= 12 ? "PM" : "AM";

            EndHour = endValue.Hour % 12;
            if (EndHour == 0) EndHour = 12;
            EndPeriod = endValue.Hour >= 12 ? "PM" : "AM";
        }

        StartMinute = startValue.Minute;
        EndMinute = endValue.Minute;
    }

    protected override string FormatRange()
    {
        if (!Start.HasValue && !End.HasValue)
            return string.Empty;

        var startStr = FormatValue(Start);
        var endStr = FormatValue(End);

        return $"{startStr} - {endStr}";
    }

    protected override string FormatValue(DateTime? value)
    {
        // Shown for an open end, for example "01/02/2024 10:00 - ...". This text does not parse
        // back as a date; an unchanged text is not parsed on blur.
        if (!value.HasValue)
            return "...";

        var culture = Culture ?? CultureInfo.CurrentCulture;
        return value.Value.ToString(Format, culture);
    }

    protected void SelectDate(DateTime date)
    {
        // Compares dates only, so the minimum's own day stays selectable even when its time-of-day
        // excludes early hours. The full time check happens on update.
        if (IsDateDisabled(date))
            return;

        // The picked date is stored with the hour and minute already in the lists.
        if (CurrentMode == SelectionMode.StartDate)
        {
            SelectedStartDate = date;
            CurrentMode = SelectionMode.StartTime;
            UpdateStartDateTime();
        }
        else if (CurrentMode == SelectionMode.EndDate)
        {
            SelectedEndDate = date;
            CurrentMode = SelectionMode.EndTime;
            UpdateEndDateTime();
        }

        StateHasChanged();
    }

    protected void SelectStartHour(int hour)
    {
        StartHour = hour;
        UpdateStartDateTime();
    }

    protected void SelectStartMinute(int minute)
    {
        StartMinute = minute;
        UpdateStartDateTime();
    }

    protected void SelectStartPeriod(string period)
    {
        StartPeriod = period;
        UpdateStartDateTime();
    }

    protected void SelectEndHour(int hour)
    {
        EndHour = hour;
        UpdateEndDateTime();
    }

    protected void SelectEndMinute(int minute)
    {
        EndMinute = minute;
        UpdateEndDateTime();
    }

    protected void SelectEndPeriod(string period)
    {
        EndPeriod = period;
        UpdateEndDateTime();
    }

    private void UpdateStartDateTime()
    {
        if (!SelectedStartDate.HasValue)
            return;

        // Converts the picker back to a 24-hour clock. 12 AM becomes 0, 12 PM stays 12, and 3 PM
        // becomes 15. In 24-hour mode StartHour is used as it is.
        int hour24 = StartHour;
        if (!Use24HourFormat)
        {
            if (StartPeriod == "PM" && StartHour != 12)
                hour24 = StartHour + 12;
            else if (StartPeriod == "AM" && StartHour == 12)
                hour24 = 0;
        }

        var newDateTime = new DateTime(
            SelectedStartDate.Value.Year,
            SelectedStartDate.Value.Month,
            SelectedStartDate.Value.Day,
            hour24,
            StartMinute,
            0);

        // Out-of-bounds times are dropped silently, so the picker state can differ from Start
        // until the next parameter sync. The full timestamp is checked here, whereas SelectDate
        // only checks the day.
        if (!IsDateTimeDisabled(newDateTime))
        {
            // Fire-and-forget: the update is not awaited, so exceptions from UpdateRangeAsync are
            // not seen here.
            _ = UpdateRangeAsync(newDateTime, End);
        }
    }

    private void UpdateEndDateTime()
    {
        if (!SelectedEndDate.HasValue)
            return;

        int hour24 = EndHour;
        if (!Use24HourFormat)
        {
            if (EndPeriod == "PM" && EndHour != 12)
                hour24 = EndHour + 12;
            else if (EndPeriod == "AM" && EndHour == 12)
                hour24 = 0;
        }

        var newDateTime = new DateTime(
            SelectedEndDate.Value.Year,
            SelectedEndDate.Value.Month,
            SelectedEndDate.Value.Day,
            hour24,
            EndMinute,
            0);

        if (!IsDateTimeDisabled(newDateTime))
        {
            _ = UpdateRangeAsync(Start, newDateTime);
        }
    }

    protected void SetModeToStartDate()
    {
        CurrentMode = SelectionMode.StartDate;
    }

    protected void SetModeToEndDate()
    {
        CurrentMode = SelectionMode.EndDate;
    }

    protected async Task ApplyDateTimeRangeAsync()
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

    protected void GoToToday()
    {
        DisplayMonth = DateTime.Today;
    }

    protected bool IsDateDisabled(DateTime date)
    {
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

    protected bool IsStartDate(DateTime date)
    {
        return Start.HasValue && date.Date == Start.Value.Date;
    }

    protected bool IsEndDate(DateTime date)
    {
        return End.HasValue && date.Date == End.Value.Date;
    }

    protected bool IsInRange(DateTime date)
    {
        if (!Start.HasValue || !End.HasValue)
            return false;
        var d = date.Date;
        return d >= Start.Value.Date && d <= End.Value.Date;
    }

    protected bool IsToday(DateTime date)
    {
        return date.Date == DateTime.Today;
    }

    protected IEnumerable<DateTime> GetCalendarDays()
    {
        var firstDay = DisplayMonth;
        var startDay = firstDay;

        // Steps back at most 6 days to the configured week start. For example, if the 1st is a
        // Wednesday and the week starts on Monday, the grid starts 2 days earlier.
        while (startDay.DayOfWeek != FirstDayOfWeek)
        {
            startDay = startDay.AddDays(-1);
        }

        // A fixed 6x7 grid of 42 cells covers any month, even a 31-day month starting on the last
        // weekday column. Neighbouring-month days fill the remainder.
        for (int i = 0; i < 42; i++)
        {
            yield return startDay.AddDays(i);
        }
    }

    protected IEnumerable<string> GetWeekDayNames()
    {
        var culture = Culture ?? CultureInfo.CurrentCulture;
        var dayNames = culture.DateTimeFormat.AbbreviatedDayNames;

        var firstDayIndex = (int)FirstDayOfWeek;
        for (int i = 0; i < 7; i++)
        {
            // AbbreviatedDayNames is indexed Sunday=0, so rotating by FirstDayOfWeek puts the
            // chosen start day first. For Monday the order is 1..6, then 0.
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

    protected IEnumerable<int> GetMinutes()
    {
        var minutes = new List<int>();
        // MinuteStep must be positive, because zero or a negative value never ends this loop. A
        // step that doesn't divide 60 stops below 60; for example, 25 gives 0, 25, 50.
        for (int i = 0; i < 60; i += MinuteStep)
        {
            minutes.Add(i);
        }
        return minutes;
    }

    /// <summary>
    /// Class names are written out in full, since Tailwind only generates classes it finds in the
    /// source: blue while picking the start time, green for the end time.
    /// </summary>
    private string TimeCellClass(bool isSelected) => CurrentMode == SelectionMode.StartTime
        ? (isSelected ? "bg-blue-600 text-white" : "hover:bg-blue-50 dark:hover:bg-blue-950 dark:text-neutral-300")
        : (isSelected ? "bg-green-600 text-white" : "hover:bg-green-50 dark:hover:bg-green-950 dark:text-neutral-300");

    private void SyncInputText()
    {
        _inputText = _syncedText = FormatRange();
    }

    private string? _syncedText;

    /// <summary>
    /// The text follows every range update, as no parent re-render does so for an unbound picker.
    /// </summary>
    protected override async Task UpdateRangeAsync(DateTime? start, DateTime? end)
    {
        await base.UpdateRangeAsync(start, end);
        SyncInputText();
    }

    /// <summary>
    /// Clears the range and starts the next selection from the start date.
    /// </summary>
    protected override async Task ClearRangeAsync()
    {
        CurrentMode = SelectionMode.StartDate;
        await base.ClearRangeAsync();
    }

    protected void HandleInputChange(ChangeEventArgs e)
    {
        _inputText = e.Value?.ToString() ?? string.Empty;
    }

    protected override async Task CommitInputTextAsync()
    {
        // Text the user did not change is not re-parsed, so a blur alone changes nothing.
        if (_inputText == FormatRange())
            return;

        // Blank text clears both ends of the range.
        if (string.IsNullOrWhiteSpace(_inputText))
        {
            await UpdateRangeAsync(null, null);
            return;
        }

        // Splits on the same " - " separator that FormatRange writes, so text produced by the
        // control parses back. Format itself must not contain " - ".
        var parts = _inputText.Split(new[] { " - " }, StringSplitOptions.RemoveEmptyEntries);

        if (parts.Length >= 2)
        {
            var culture = Culture ?? CultureInfo.CurrentCulture;

            // Both halves must match Format exactly. If either fails, the text reverts to the
            // current range rather than half-updating it.
            if (DateTime.TryParseExact(parts[0].Trim(), Format, culture, DateTimeStyles.None, out var startDate) &&
                DateTime.TryParseExact(parts[1].Trim(), Format, culture, DateTimeStyles.None, out var endDate) &&
                !IsDateTimeDisabled(startDate) && !IsDateTimeDisabled(endDate))
            {
                // A reversed range typed by hand is accepted and swapped, so Start never comes
                // after End from this path. Values outside MinDateTime/MaxDateTime are refused above.
                if (endDate < startDate)
                {
                    (startDate, endDate) = (endDate, startDate);
                }
                await UpdateRangeAsync(startDate, endDate);
                DisplayMonth = startDate;
                // Re-derives the picker state from the new Start/End after the update.
                // DisplayMonth jumps to the parsed start month.
                InitializeSelectedDateTimes();
            }
            else
            {
                SyncInputText();
            }
        }
        else if (parts.Length == 1)
        {
            var culture = Culture ?? CultureInfo.CurrentCulture;
            // This branch also catches a trailing separator, such as "01/02/2024 10:00 - ",
            // because RemoveEmptyEntries leaves one part.
            if (DateTime.TryParseExact(parts[0].Trim(), Format, culture, DateTimeStyles.None, out var startDate) &&
                !IsDateTimeDisabled(startDate))
            {
                await UpdateRangeAsync(startDate, null);
                DisplayMonth = startDate;
                InitializeSelectedDateTimes();
                // A single parsed date sets only the start and moves the picker to end-date
                // selection, so the next calendar click fills End.
                CurrentMode = SelectionMode.EndDate;
            }
            else
            {
                SyncInputText();
            }
        }
        else
        {
            SyncInputText();
        }
    }

    /// <summary>
    /// Toggles between calendar and month/year selection view
    /// </summary>
    protected void ToggleMonthYearView()
    {
        _calendarView = _calendarView == CalendarViewMode.Calendar
            ? CalendarViewMode.MonthYear
            : CalendarViewMode.Calendar;
    }

    /// <summary>
    /// Returns to calendar view from month/year selection
    /// </summary>
    protected void BackToCalendar()
    {
        _calendarView = CalendarViewMode.Calendar;
    }

    /// <summary>
    /// Gets all month names for the current culture
    /// </summary>
    protected IEnumerable<(int Value, string Name)> GetMonthNames()
    {
        var culture = Culture ?? CultureInfo.CurrentCulture;
        for (int i = 1; i <= 12; i++)
        {
            yield return (i, culture.DateTimeFormat.GetMonthName(i));
        }
    }

    /// <summary>
    /// Gets years available for selection (current year ± YearRange)
    /// </summary>
    protected IEnumerable<int> GetYearRange()
    {
        var currentYear = DateTime.Today.Year;
        // A bound on either side overrides the ±YearRange window. For example, MinDateTime in 2020
        // with no max gives 2020 through the current year plus 10; a window that would pass the
        // bound that is set counts YearRange from that bound instead.
        var minYear = MinDateTime?.Year ?? (MaxDateTime?.Year < currentYear - YearRange ? MaxDateTime.Value.Year - YearRange : currentYear - YearRange);
        var maxYear = MaxDateTime?.Year ?? (MinDateTime?.Year > currentYear + YearRange ? MinDateTime.Value.Year + YearRange : currentYear + YearRange);

        for (int year = minYear; year <= maxYear; year++)
        {
            yield return year;
        }
    }

    /// <summary>
    /// Selects a specific month and switches back to calendar view
    /// </summary>
    protected void SelectMonth(int month)
    {
        DisplayMonth = new DateTime(DisplayMonth.Year, month, 1);
        _calendarView = CalendarViewMode.Calendar;
    }

    /// <summary>
    /// Selects a specific year (keeps current month)
    /// </summary>
    protected void SelectYear(int year)
    {
        // Keeps the view on the day-1 invariant. Unlike SelectMonth, it stays in month/year view
        // so a month can be chosen next.
        DisplayMonth = new DateTime(year, DisplayMonth.Month, 1);
    }
}
