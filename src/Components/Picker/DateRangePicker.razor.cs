using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using RalvoVio.UI.Builders;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace RalvoVio.UI.Components.Picker;

/// <summary>
/// DateRangePicker component for selecting a date range.
/// </summary>
public class DateRangePicker : RangePickerBase<DateTime>
{
    private string _inputText = string.Empty;

    /// <summary>
    /// Gets or sets the first day of the week.
    /// </summary>
    [Parameter]
    public DayOfWeek FirstDayOfWeek { get; set; } = DayOfWeek.Monday;

    /// <summary>
    /// Gets or sets the date format.
    /// </summary>
    [Parameter]
    public string DateFormat { get; set; } = "dd/MM/yyyy";

    /// <summary>
    /// Gets or sets the minimum selectable date.
    /// </summary>
    [Parameter]
    public DateTime? MinDate { get; set; }

    /// <summary>
    /// Gets or sets the maximum selectable date.
    /// </summary>
    [Parameter]
    public DateTime? MaxDate { get; set; }

    /// <summary>
    /// Gets or sets the year range to display.
    /// </summary>
    [Parameter]
    public int YearRange { get; set; } = 10;

    /// <summary>
    /// Gets or sets the culture/locale for formatting.
    /// </summary>
    [Parameter]
    public CultureInfo? Culture { get; set; }

    private DateTime _displayMonth;
    
    private DateTime DisplayMonth 
    { 
        get => _displayMonth;
        // Always normalised to day 1 of the month; GetCalendarDays relies on this value being the
        // first day, and month arithmetic never hits a day that does not exist, e.g. 31 Jan + 1
        // month.
        set => _displayMonth = new DateTime(value.Year, value.Month, 1);
    }

    /// <summary>
    /// Which date to set next: start or end.
    /// </summary>
    private SelectionMode CurrentMode { get; set; } = SelectionMode.Start;

    /// <summary>
    /// Current calendar view mode.
    /// </summary>
    private ViewMode _currentView = ViewMode.Calendar;

    /// <inheritdoc />
    protected override void OnInitialized()
    {
        base.OnInitialized();
        // An explicit Format from the base wins; DateFormat is only the fallback, so later changes
        // to DateFormat have no effect once Format is set here.
        if (string.IsNullOrWhiteSpace(Format))
        {
            Format = DateFormat;
        }
        // Opens on the month of Start when there is one, otherwise on the current month.
        DisplayMonth = Start ?? DateTime.Today;
        SyncInputText();
    }

    /// <inheritdoc />
    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // Only a changed range re-syncs, so a parent re-render keeps text typed but not yet
        // committed by blur.
        if (FormatRange() != _syncedText)
            SyncInputText();
    }

    /// <inheritdoc />
    protected override string FormatRange()
    {
        var culture = Culture ?? CultureInfo.CurrentCulture;
        // Empty only when both ends are missing; a half-set range shows "..." on the missing side,
        // e.g. "01/02/2024 - ...".
        if (!Start.HasValue && !End.HasValue) return string.Empty;
        var startStr = Start?.ToString(Format, culture) ?? "...";
        var endStr = End?.ToString(Format, culture) ?? "...";
        return $"{startStr} - {endStr}";
    }

    /// <inheritdoc />
    protected override string FormatValue(DateTime? value)
    {
        if (!value.HasValue)
            return string.Empty;

        var culture = Culture ?? CultureInfo.CurrentCulture;
        return value.Value.ToString(Format, culture);
    }

    /// <summary>
    /// Handles date selection.
    /// </summary>
    protected async Task SelectDateAsync(DateTime date)
    {
        // Guards against disabled days even though the buttons are rendered disabled.
        if (IsDateDisabled(date))
            return;

        if (CurrentMode == SelectionMode.Start)
        {
            // Set start date; a new range drops the old end
            await UpdateRangeAsync(date, null);
            CurrentMode = SelectionMode.End;
            // Keep open for second selection
        }
        else
        {
            // Set end date
            if (Start.HasValue && date < Start.Value)
            {
                // If end is before start, swap them
                await UpdateRangeAsync(date, Start.Value);
            }
            else
            {
                await UpdateRangeAsync(Start, date);
            }
            // Resetting to Start here means the next click begins a new range rather than moving
            // the end.
            CurrentMode = SelectionMode.Start;
            await CloseDropdownAsync();
        }
    }

    /// <summary>
    /// Handles previous month navigation.
    /// </summary>
    protected void PreviousMonth()
    {
        DisplayMonth = DisplayMonth.AddMonths(-1);
    }

    /// <summary>
    /// Handles next month navigation.
    /// </summary>
    protected void NextMonth()
    {
        DisplayMonth = DisplayMonth.AddMonths(1);
    }

    /// <summary>
    /// Handles "Today" button.
    /// </summary>
    protected void GoToToday()
    {
        DisplayMonth = DateTime.Today;
    }

    /// <summary>
    /// Checks if a date is disabled (outside min/max range).
    /// </summary>
    protected bool IsDateDisabled(DateTime date)
    {
        // Limits are compared by calendar day, so a MinDate with a time part still allows that
        // whole day; both limits are inclusive.
        if (MinDate.HasValue && date < MinDate.Value.Date)
            return true;
        
        if (MaxDate.HasValue && date > MaxDate.Value.Date)
            return true;

        return false;
    }

    /// <summary>
    /// Checks if date is the start date.
    /// </summary>
    protected bool IsStartDate(DateTime date)
    {
        return Start.HasValue && date.Date == Start.Value.Date;
    }

    /// <summary>
    /// Checks if date is the end date.
    /// </summary>
    protected bool IsEndDate(DateTime date)
    {
        return End.HasValue && date.Date == End.Value.Date;
    }

    /// <summary>
    /// Checks if a date is within the selected range.
    /// </summary>
    protected bool IsInRange(DateTime date)
    {
        if (!Start.HasValue || !End.HasValue)
            return false;

        return date.Date >= Start.Value.Date && date.Date <= End.Value.Date;
    }

    /// <summary>
    /// Checks if date is today.
    /// </summary>
    protected bool IsToday(DateTime date)
    {
        return date.Date == DateTime.Today;
    }

    /// <summary>
    /// Gets the calendar days to display (including overflow from adjacent months).
    /// </summary>
    protected IEnumerable<DateTime> GetCalendarDays()
    {
        var firstDayOfMonth = DisplayMonth;
        var startDay = firstDayOfMonth;

        // Find the first day of the week to display
        while (startDay.DayOfWeek != FirstDayOfWeek)
        {
            startDay = startDay.AddDays(-1);
        }

        // Display 6 weeks (42 days) for consistent layout
        for (int i = 0; i < 42; i++)
        {
            yield return startDay.AddDays(i);
        }
    }

    /// <summary>
    /// Gets the week day names in the current culture and first day order.
    /// </summary>
    protected IEnumerable<string> GetWeekDayNames()
    {
        var culture = Culture ?? CultureInfo.CurrentCulture;
        var dayNames = culture.DateTimeFormat.AbbreviatedDayNames;
        var firstDayIndex = (int)FirstDayOfWeek;

        for (int i = 0; i < 7; i++)
        {
            // AbbreviatedDayNames is indexed with Sunday as 0, the same numbering as DayOfWeek, so
            // rotating from FirstDayOfWeek lines the headers up with GetCalendarDays; e.g. Monday
            // (1) gives indexes 1..6 then 0.
            var index = (firstDayIndex + i) % 7;
            yield return dayNames[index];
        }
    }

    /// <summary>
    /// Gets the month name and year for the current display month.
    /// </summary>
    protected string GetMonthYearText()
    {
        var culture = Culture ?? CultureInfo.CurrentCulture;
        return DisplayMonth.ToString("MMMM yyyy", culture);
    }

    /// <summary>
    /// Gets CSS class for a day cell.
    /// </summary>
    protected string GetDayClass(DateTime day)
    {
        // Only the month is compared; the grid spans at most three adjacent months, so the year
        // never needs checking.
        var isCurrentMonth = day.Month == DisplayMonth.Month;
        var isDisabled = IsDateDisabled(day);
        var isStart = IsStartDate(day);
        var isEnd = IsEndDate(day);
        var isInRange = IsInRange(day);
        var isToday = IsToday(day);

        return new CssBuilder()
            .AddClass("text-center py-2 rounded-md cursor-pointer transition-all duration-150")
            .AddClass("text-neutral-900 dark:text-neutral-100", isCurrentMonth && !isStart && !isEnd)
            .AddClass("text-neutral-400 dark:text-neutral-600", !isCurrentMonth)
            .AddClass("opacity-50 cursor-not-allowed", isDisabled)
            .AddClass("hover:bg-primary-50 dark:hover:bg-primary-950", !isDisabled && !isStart && !isEnd)
            .AddClass("bg-primary-600 text-white hover:bg-primary-700", isStart || isEnd)
            .AddClass("bg-primary-100 dark:bg-primary-950", isInRange && !isStart && !isEnd)
            .AddClass("ring-1 ring-primary-500 dark:ring-primary-400", isToday && !isStart && !isEnd)
            .Build();
    }

    /// <summary>
    /// Syncs the input text with the current Start and End.
    /// </summary>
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
    /// Handles input change (for editable text field).
    /// </summary>
    protected void HandleInputChange(ChangeEventArgs e)
    {
        _inputText = e.Value?.ToString() ?? string.Empty;
    }

    /// <summary>
    /// Handles blur event to parse and apply the typed text.
    /// </summary>
    protected override async Task CommitInputTextAsync()
    {
        // Text the user did not change is not re-parsed, so a blur alone changes nothing.
        if (_inputText == FormatRange())
            return;

        // Blank or whitespace-only text on blur clears both ends of the range, and the next
        // calendar click starts a new range.
        if (string.IsNullOrWhiteSpace(_inputText))
        {
            await UpdateRangeAsync(null, null);
            CurrentMode = SelectionMode.Start;
            return;
        }

        // Try to parse in "date - date" format; only " - " separates, so formats with "-" work
        var parts = _inputText.Split(new[] { " - " }, StringSplitOptions.RemoveEmptyEntries);
        // Two or more parts: only the first two are read, any extra parts are ignored. Both must
        // parse exactly against Format or nothing changes.
        if (parts.Length >= 2)
        {
            var culture = Culture ?? CultureInfo.CurrentCulture;
            if (DateTime.TryParseExact(parts[0].Trim(), Format, culture, DateTimeStyles.None, out var startDate) &&
                DateTime.TryParseExact(parts[1].Trim(), Format, culture, DateTimeStyles.None, out var endDate) &&
                !IsDateDisabled(startDate.Date) && !IsDateDisabled(endDate.Date))
            {
                // Ensure start is before end
                if (endDate < startDate)
                {
                    (startDate, endDate) = (endDate, startDate);
                }
                await UpdateRangeAsync(startDate, endDate);
                // The calendar jumps to the month of the new start so the parsed range is visible
                // when the dropdown opens.
                DisplayMonth = startDate;
            }
            else
            {
                // A failed parse or a date outside MinDate/MaxDate discards the typed text and
                // restores the last committed range, so the field never shows text that disagrees
                // with Start and End.
                SyncInputText();
            }
        }
        else if (parts.Length == 1)
        {
            // Single date - set as start
            var culture = Culture ?? CultureInfo.CurrentCulture;
            if (DateTime.TryParseExact(parts[0].Trim(), Format, culture, DateTimeStyles.None, out var date) &&
                !IsDateDisabled(date.Date))
            {
                // A single date becomes the start with no end, and the next calendar click is
                // taken as the end date.
                await UpdateRangeAsync(date, null);
                DisplayMonth = date;
                CurrentMode = SelectionMode.End;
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
    /// Clears the range and starts the next selection from the start date.
    /// </summary>
    protected override async Task ClearRangeAsync()
    {
        CurrentMode = SelectionMode.Start;
        await base.ClearRangeAsync();
    }

    /// <summary>
    /// Toggles between calendar view and month/year selection view.
    /// </summary>
    protected void ToggleMonthYearView()
    {
        _currentView = _currentView == ViewMode.Calendar ? ViewMode.MonthYear : ViewMode.Calendar;
    }

    /// <summary>
    /// Goes back to calendar view from month/year selection.
    /// </summary>
    protected void BackToCalendar()
    {
        _currentView = ViewMode.Calendar;
    }

    /// <summary>
    /// Gets month names for current culture.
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
    /// Gets available years based on min/max date and year range.
    /// </summary>
    protected IEnumerable<int> GetYearRange()
    {
        var currentYear = DateTime.Today.Year;
        // Each bound falls back independently: with only MinDate set, years run from that year to
        // today plus YearRange, or YearRange years from the set bound when that window would pass
        // it. If MinDate is later than MaxDate the list is empty.
        var minYear = MinDate?.Year ?? (MaxDate?.Year < currentYear - YearRange ? MaxDate.Value.Year - YearRange : currentYear - YearRange);
        var maxYear = MaxDate?.Year ?? (MinDate?.Year > currentYear + YearRange ? MinDate.Value.Year + YearRange : currentYear + YearRange);

        for (int year = minYear; year <= maxYear; year++)
        {
            yield return year;
        }
    }

    /// <summary>
    /// Selects a month and returns to calendar view.
    /// </summary>
    protected void SelectMonth(int month)
    {
        DisplayMonth = new DateTime(DisplayMonth.Year, month, 1);
        _currentView = ViewMode.Calendar;
    }

    /// <summary>
    /// Selects a year.
    /// </summary>
    protected void SelectYear(int year)
    {
        // Keeps the month and switches the year; day 1 always exists, so no invalid date arises.
        // The view stays open so a month can still be picked.
        DisplayMonth = new DateTime(year, DisplayMonth.Month, 1);
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", ComputedContainerClass);
        builder.AddAttribute(2, "id", Id);
        // The container reference is captured for the base class, which uses it for dropdown
        // handling.
        builder.AddElementReferenceCapture(3, reference => ContainerRef = reference);

        if (!string.IsNullOrWhiteSpace(Label))
        {
            builder.OpenComponent<RalvoVio.UI.Components.Form.Label>(4);
            builder.AddComponentParameter(5, "For", InputId);
            builder.AddComponentParameter(6, "Text", Label);
            builder.AddComponentParameter(7, "Required", Required);
            builder.AddComponentParameter(8, "Class", "mb-1.5");
            builder.CloseComponent();
        }

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "relative");

        // Input row
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "flex items-center gap-2");

        if (IconStartFragment != null)
        {
            builder.OpenElement(13, "div");
            builder.AddContent(14, IconStartFragment);
            builder.CloseElement();
        }
        else if (!string.IsNullOrWhiteSpace(IconStart))
        {
            builder.OpenElement(15, "span");
            builder.AddContent(16, IconStart);
            builder.CloseElement();
        }

        builder.OpenElement(17, "input");
        builder.AddAttribute(18, "id", InputId);
        builder.AddAttribute(19, "type", "text");
        builder.AddAttribute(20, "class", ComputedInputClass);
        builder.AddAttribute(21, "value", _inputText);
        builder.AddAttribute(22, "placeholder", Placeholder);
        builder.AddAttribute(23, "disabled", Disabled);
        builder.AddAttribute(24, "readonly", ReadOnly);
        builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenDropdownAsync));
        builder.AddAttribute(26, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleInputChange));
        builder.AddAttribute(27, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, HandleInputFocusAsync));
        builder.AddAttribute(28, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, HandleInputBlurAsync));
        // Stopping click propagation on the input and every dropdown button keeps these clicks
        // from reaching outer handlers that would close the dropdown.
        builder.AddEventStopPropagationAttribute(29, "onclick", true);
        builder.CloseElement();

        // The clear button appears only when something is set and the field is editable.
        if (Clearable && (Start.HasValue || End.HasValue) && !Disabled && !ReadOnly)
        {
            builder.OpenElement(30, "button");
            builder.AddAttribute(31, "type", "button");
            builder.AddAttribute(32, "class", "absolute right-2 top-1/2 -translate-y-1/2 text-neutral-400 dark:text-neutral-500 hover:text-neutral-600 dark:hover:text-neutral-300");
            builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearRangeAsync));
            builder.AddEventStopPropagationAttribute(34, "onclick", true);
            builder.AddMarkupContent(35, "<svg class=\"w-4 h-4\" fill=\"currentColor\" viewBox=\"0 0 20 20\"><path fill-rule=\"evenodd\" d=\"M4.293 4.293a1 1 0 011.414 0L10 8.586l4.293-4.293a1 1 0 111.414 1.414L11.414 10l4.293 4.293a1 1 0 01-1.414 1.414L10 11.414l-4.293 4.293a1 1 0 01-1.414-1.414L8.586 10 4.293 5.707a1 1 0 010-1.414z\" clip-rule=\"evenodd\"></path></svg>");
            builder.CloseElement();
        }

        if (IconEndFragment != null)
        {
            builder.OpenElement(36, "div");
            builder.AddContent(37, IconEndFragment);
            builder.CloseElement();
        }
        else if (!string.IsNullOrWhiteSpace(IconEnd))
        {
            builder.OpenElement(38, "span");
            builder.AddContent(39, IconEnd);
            builder.CloseElement();
        }

        builder.CloseElement();

        // Dropdown
        if (IsOpen)
        {
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", ComputedDropdownClass);
            builder.AddAttribute(42, "style", ComputedDropdownStyle);
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "p-4");

            if (_currentView == ViewMode.Calendar)
            {
                // Month navigation header
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "flex items-center justify-between mb-4");

                builder.OpenElement(47, "button");
                builder.AddAttribute(48, "type", "button");
                builder.AddAttribute(49, "class", "p-1 hover:bg-neutral-100 dark:hover:bg-neutral-700 rounded");
                builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviousMonth));
                builder.AddEventStopPropagationAttribute(51, "onclick", true);
                builder.AddMarkupContent(52, "<svg class=\"w-5 h-5 text-neutral-600 dark:text-neutral-400\" fill=\"currentColor\" viewBox=\"0 0 20 20\"><path fill-rule=\"evenodd\" d=\"M12.707 5.293a1 1 0 010 1.414L9.414 10l3.293 3.293a1 1 0 01-1.414 1.414l-4-4a1 1 0 010-1.414l4-4a1 1 0 011.414 0z\" clip-rule=\"evenodd\"></path></svg>");
                builder.CloseElement();

                builder.OpenElement(53, "button");
                builder.AddAttribute(54, "type", "button");
                builder.AddAttribute(55, "class", "font-semibold text-neutral-900 dark:text-neutral-100 hover:bg-neutral-100 dark:hover:bg-neutral-700 px-3 py-1 rounded-md transition-colors duration-150");
                builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleMonthYearView));
                builder.AddEventStopPropagationAttribute(57, "onclick", true);
                builder.AddContent(58, GetMonthYearText());
                builder.AddMarkupContent(59, "<svg class=\"w-4 h-4 inline-block ml-1\" fill=\"currentColor\" viewBox=\"0 0 20 20\"><path fill-rule=\"evenodd\" d=\"M5.293 7.293a1 1 0 011.414 0L10 10.586l3.293-3.293a1 1 0 111.414 1.414l-4 4a1 1 0 01-1.414 0l-4-4a1 1 0 010-1.414z\" clip-rule=\"evenodd\"></path></svg>");
                builder.CloseElement();

                builder.OpenElement(61, "button");
                builder.AddAttribute(62, "type", "button");
                builder.AddAttribute(63, "class", "p-1 hover:bg-neutral-100 dark:hover:bg-neutral-700 rounded");
                builder.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextMonth));
                builder.AddEventStopPropagationAttribute(65, "onclick", true);
                builder.AddMarkupContent(66, "<svg class=\"w-5 h-5 text-neutral-600 dark:text-neutral-400\" fill=\"currentColor\" viewBox=\"0 0 20 20\"><path fill-rule=\"evenodd\" d=\"M7.293 14.707a1 1 0 010-1.414L10.586 10 7.293 6.707a1 1 0 011.414-1.414l4 4a1 1 0 010 1.414l-4 4a1 1 0 01-1.414 0z\" clip-rule=\"evenodd\"></path></svg>");
                builder.CloseElement();

                builder.CloseElement();

                // Selection hint
                builder.OpenElement(67, "div");
                builder.AddAttribute(68, "class", "mb-3 text-xs text-neutral-600 dark:text-neutral-400 text-center");
                if (CurrentMode == SelectionMode.Start)
                {
                    builder.AddMarkupContent(69, "<span>Seleziona la data di <strong>inizio</strong></span>");
                }
                else
                {
                    builder.AddMarkupContent(70, "<span>Seleziona la data di <strong>fine</strong></span>");
                }
                builder.CloseElement();

                // Week day names
                builder.OpenElement(71, "div");
                builder.AddAttribute(72, "class", "grid grid-cols-7 gap-1 mb-2");
                foreach (var dayName in GetWeekDayNames())
                {
                    builder.OpenElement(73, "div");
                    builder.AddAttribute(74, "class", "text-center text-xs font-semibold text-neutral-600 dark:text-neutral-400 py-1");
                    builder.AddContent(75, dayName);
                    builder.CloseElement();
                }
                builder.CloseElement();

                // Day grid
                builder.OpenElement(76, "div");
                builder.AddAttribute(77, "class", "grid grid-cols-7 gap-1");
                foreach (var day in GetCalendarDays())
                {
                    var isDisabled = IsDateDisabled(day);
                    builder.OpenElement(78, "button");
                    builder.AddAttribute(79, "type", "button");
                    builder.AddAttribute(80, "class", GetDayClass(day));
                    builder.AddAttribute(81, "disabled", isDisabled);
                    // The day is captured per iteration, so each button selects its own date.
                    builder.AddAttribute(82, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectDateAsync(day)));
                    builder.AddEventStopPropagationAttribute(83, "onclick", true);
                    builder.AddContent(84, day.Day);
                    builder.CloseElement();
                }
                builder.CloseElement();

                // Today button
                builder.OpenElement(85, "div");
                builder.AddAttribute(86, "class", "mt-4 pt-3 border-t border-neutral-200 dark:border-neutral-700");
                builder.OpenElement(87, "button");
                builder.AddAttribute(88, "type", "button");
                builder.AddAttribute(89, "class", "w-full py-2 px-4 text-sm text-primary-600 dark:text-primary-400 hover:bg-primary-50 dark:hover:bg-primary-950 rounded transition-colors duration-150");
                builder.AddAttribute(90, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoToToday));
                builder.AddEventStopPropagationAttribute(91, "onclick", true);
                builder.AddMarkupContent(92, "Oggi");
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(93, "div");
                builder.AddAttribute(94, "class", "mb-4");

                // Back button
                builder.OpenElement(95, "button");
                builder.AddAttribute(96, "type", "button");
                builder.AddAttribute(97, "class", "flex items-center text-sm text-neutral-600 dark:text-neutral-400 hover:text-neutral-900 dark:hover:text-neutral-100 mb-3");
                builder.AddAttribute(98, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BackToCalendar));
                builder.AddEventStopPropagationAttribute(99, "onclick", true);
                builder.AddMarkupContent(100, "<svg class=\"w-4 h-4 mr-1\" fill=\"currentColor\" viewBox=\"0 0 20 20\"><path fill-rule=\"evenodd\" d=\"M12.707 5.293a1 1 0 010 1.414L9.414 10l3.293 3.293a1 1 0 01-1.414 1.414l-4-4a1 1 0 010-1.414l4-4a1 1 0 011.414 0z\" clip-rule=\"evenodd\"></path></svg>\n                                Indietro\n                            ");
                builder.CloseElement();

                // Year selection
                builder.OpenElement(102, "div");
                builder.AddAttribute(103, "class", "mb-4");
                builder.AddMarkupContent(104, "<div class=\"text-xs font-semibold text-neutral-600 dark:text-neutral-400 mb-2\">Anno</div>");
                builder.OpenElement(105, "select");
                builder.AddAttribute(106, "class", "w-full px-3 py-2 border border-neutral-200 dark:border-neutral-700 rounded-md bg-white dark:bg-neutral-800 text-neutral-900 dark:text-neutral-100 focus:ring-2 focus:ring-primary-500 focus:border-primary-500");
                builder.AddAttribute(107, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                {
                    var value = e.Value?.ToString() ?? DateTime.Today.Year.ToString();
                    // An option value is always one of the years rendered below, so parsing
                    // succeeds; a missing value falls back to the current year.
                    SelectYear(int.Parse(value));
                }));
                builder.AddEventStopPropagationAttribute(108, "onclick", true);
                foreach (var year in GetYearRange())
                {
                    builder.OpenElement(109, "option");
                    builder.AddAttribute(110, "value", year);
                    builder.AddAttribute(111, "selected", year == DisplayMonth.Year);
                    builder.AddContent(112, year);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();

                // Month selection
                builder.AddMarkupContent(114, "<div class=\"text-xs font-semibold text-neutral-600 dark:text-neutral-400 mb-2\">Mese</div>");
                builder.OpenElement(115, "div");
                builder.AddAttribute(116, "class", "grid grid-cols-3 gap-2");
                foreach (var (month, name) in GetMonthNames())
                {
                    var monthClass = DisplayMonth.Month == month
                        ? "px-3 py-2 text-sm rounded-md bg-primary-600 text-white cursor-pointer transition-colors duration-150"
                        : "px-3 py-2 text-sm rounded-md bg-neutral-100 dark:bg-neutral-700 text-neutral-900 dark:text-neutral-100 hover:bg-neutral-200 dark:hover:bg-neutral-600 cursor-pointer transition-colors duration-150";
                    builder.OpenElement(117, "button");
                    builder.AddAttribute(118, "type", "button");
                    builder.AddAttribute(119, "class", monthClass);
                    builder.AddAttribute(120, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectMonth(month)));
                    builder.AddEventStopPropagationAttribute(121, "onclick", true);
                    // Month buttons show at most the first three letters of the culture's full
                    // month name; shorter names are shown whole.
                    builder.AddContent(122, name.Substring(0, Math.Min(3, name.Length)));
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Which end of the range the next click sets.
    /// </summary>
    private enum SelectionMode
    {
        Start = 0,
        End = 1,
    }

    /// <summary>
    /// Views shown in the dropdown.
    /// </summary>
    private enum ViewMode
    {
        Calendar = 0,
        MonthYear = 1,
    }
}
