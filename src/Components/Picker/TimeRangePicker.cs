/*
 * Renders a text input that shows a start–end time range and, while the dropdown is open, two
 * panels of clickable hour, minute and (in 12-hour mode) AM/PM columns. Each click updates the
 * hour, minute and period fields for that side and rebuilds a TimeSpan. If the time passes the
 * MinTime/MaxTime check, it is pushed to the inherited range through UpdateRangeAsync. Each
 * parameter update copies the inherited Start and End back into those fields, so the highlighted
 * options follow values set by the parent. The Apply button only closes the dropdown, because each
 * click has already committed its value.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using RalvoVio.UI.Builders;

namespace RalvoVio.UI.Components.Picker;

/// <summary>
/// Time range picker component for selecting start and end times
/// </summary>
public class TimeRangePicker : RangePickerBase<TimeSpan>
{
    /// <summary>
    /// Caps the hour and minute lists at a fixed height so they scroll instead of stretching the
    /// panel.
    /// </summary>
    private const string ScrollableListClass = "max-h-32 overflow-y-auto border border-neutral-200 dark:border-neutral-700 rounded";
    private const string PeriodListClass = "border border-neutral-200 dark:border-neutral-700 rounded";
    /// <summary>
    /// These texts are compared literally with "PM" and "AM" when the 12-hour hour is converted, so
    /// the spelling must stay the same.
    /// </summary>
    private static readonly string[] Periods = { "AM", "PM" };

    /// <summary>
    /// Minimum selectable time
    /// </summary>
    [Parameter] public TimeSpan? MinTime { get; set; }

    /// <summary>
    /// Maximum selectable time
    /// </summary>
    [Parameter] public TimeSpan? MaxTime { get; set; }

    /// <summary>
    /// Minute step for time selection
    /// </summary>
    [Parameter] public int MinuteStep { get; set; } = 15;

    /// <summary>
    /// Use 24-hour format
    /// </summary>
    [Parameter] public bool Use24HourFormat { get; set; } = true;

    /// <summary>
    /// Hour shown in the column: 0–23 in 24-hour mode, 1–12 in 12-hour mode, where the period field
    /// tells morning from afternoon.
    /// </summary>
    private int StartHour { get; set; }
    private int StartMinute { get; set; }
    private int EndHour { get; set; }
    private int EndMinute { get; set; }
    private string StartPeriod { get; set; } = "AM";
    private string EndPeriod { get; set; } = "PM";
    private SelectionMode CurrentMode { get; set; } = SelectionMode.Start;

    /// <summary>
    /// Runs before the first parameter-driven sync; it also fills in a default format that matches
    /// the clock mode.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();
        
        // A caller-supplied Format wins; otherwise "HH:mm" gives for example 14:30, and "hh:mm tt"
        // gives 02:30 PM. This runs only at initialization, so toggling Use24HourFormat later
        // leaves the format as first chosen.
        if (string.IsNullOrWhiteSpace(Format))
        {
            Format = Use24HourFormat ? "HH:mm" : "hh:mm tt";
        }

        InitializeSelectedTimes();
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // Runs after every parameter change, so an outside change to Start or End moves the
        // highlighted options to match.
        InitializeSelectedTimes();
    }

    private void InitializeSelectedTimes()
    {
        // Empty sides default to 09:00 and 17:00, so the columns always have a highlighted choice
        // even before a value exists.
        var start = Start ?? new TimeSpan(9, 0, 0);
        var end = End ?? new TimeSpan(17, 0, 0);

        if (Use24HourFormat)
        {
            StartHour = start.Hours;
            EndHour = end.Hours;
        }
        else
        {
            // Maps 0–23 onto a 12-hour clock: 0 gives 12 AM, 12 gives 12 PM, 13 gives 1 PM. The
            // modulo yields 0 for both midnight and noon, hence the fix-up to 12.
            StartHour = start.Hours % 12;
            if (StartHour == 0) StartHour = 12;
            StartPeriod = start.Hours >= 12 ? "PM" : "AM";

            EndHour = end.Hours % 12;
            if (EndHour == 0) EndHour = 12;
            EndPeriod = end.Hours >= 12 ? "PM" : "AM";
        }

        StartMinute = start.Minutes;
        EndMinute = end.Minutes;
    }

    /// <summary>
    /// Format the selected time range for display
    /// </summary>
    protected override string FormatRange()
    {
        // Empty text only when both sides are empty; a half-filled range shows its missing side as
        // "...", for example "09:00 - ...".
        if (Start == null && End == null) return string.Empty;

        var startStr = FormatValue(Start);
        var endStr = FormatValue(End);
        
        return $"{startStr} - {endStr}";
    }

    protected override string FormatValue(TimeSpan? value)
    {
        if (value == null) return "...";
        // Adding the TimeSpan to today's date lets the DateTime format strings (HH, hh, tt) apply;
        // it assumes the value is under 24 hours.
        var time = DateTime.Today.Add(value.Value);
        return time.ToString(Format, System.Globalization.CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Handle start hour selection
    /// </summary>
    protected void SelectStartHour(int hour)
    {
        // The column highlight follows this field at once, even when the resulting time is later
        // rejected by the min/max check.
        StartHour = hour;
        UpdateStartTime();
    }

    /// <summary>
    /// Handle start minute selection
    /// </summary>
    protected void SelectStartMinute(int minute)
    {
        StartMinute = minute;
        UpdateStartTime();
    }

    /// <summary>
    /// Handle start period selection
    /// </summary>
    protected void SelectStartPeriod(string period)
    {
        StartPeriod = period;
        UpdateStartTime();
    }

    /// <summary>
    /// Handle end hour selection
    /// </summary>
    protected void SelectEndHour(int hour)
    {
        EndHour = hour;
        UpdateEndTime();
    }

    /// <summary>
    /// Handle end minute selection
    /// </summary>
    protected void SelectEndMinute(int minute)
    {
        EndMinute = minute;
        UpdateEndTime();
    }

    /// <summary>
    /// Handle end period selection
    /// </summary>
    protected void SelectEndPeriod(string period)
    {
        EndPeriod = period;
        UpdateEndTime();
    }

    /// <summary>
    /// Rebuilds the start TimeSpan from the three start fields; the end side has a matching method.
    /// </summary>
    private void UpdateStartTime()
    {
        var hour = StartHour;
        
        if (!Use24HourFormat)
        {
            // 12-hour to 24-hour: 1 PM becomes 13, 12 PM stays 12, 12 AM becomes 0, and other AM
            // hours are unchanged.
            if (StartPeriod == "PM" && StartHour != 12)
                hour = StartHour + 12;
            else if (StartPeriod == "AM" && StartHour == 12)
                hour = 0;
        }

        var newTime = new TimeSpan(hour, StartMinute, 0);
        
        // Check min/max constraints
        if (!IsTimeDisabled(newTime))
        {
            // The end side is passed through as it is, so only the start changes.
            UpdateRangeAsync(newTime, End);
        }
    }

    private void UpdateEndTime()
    {
        var hour = EndHour;
        
        if (!Use24HourFormat)
        {
            if (EndPeriod == "PM" && EndHour != 12)
                hour = EndHour + 12;
            else if (EndPeriod == "AM" && EndHour == 12)
                hour = 0;
        }

        var newTime = new TimeSpan(hour, EndMinute, 0);
        
        // Check min/max constraints
        if (!IsTimeDisabled(newTime))
        {
            // Mirrors the start update, keeping the current Start and replacing only the end.
            UpdateRangeAsync(Start, newTime);
        }
    }

    /// <summary>
    /// Apply the selected time range
    /// </summary>
    protected async Task ApplyTimeRangeAsync()
    {
        // No values are written here; each option click has already pushed its time into the
        // range.
        await CloseDropdownAsync();
    }

    /// <summary>
    /// Check if a time is disabled based on min/max constraints
    /// </summary>
    protected bool IsTimeDisabled(TimeSpan time)
    {
        // Both bounds are inclusive: a time equal to MinTime or MaxTime is accepted.
        if (MinTime.HasValue && time < MinTime.Value)
            return true;
        
        if (MaxTime.HasValue && time > MaxTime.Value)
            return true;
        
        return false;
    }

    /// <summary>
    /// Get available hours based on format
    /// </summary>
    protected IEnumerable<int> GetHours()
    {
        if (Use24HourFormat)
        {
            // 24-hour mode lists 0–23, and 12-hour mode lists 1–12, matching the values
            // InitializeSelectedTimes stores.
            return Enumerable.Range(0, 24);
        }
        else
        {
            return Enumerable.Range(1, 12);
        }
    }

    /// <summary>
    /// Get available minutes based on step
    /// </summary>
    protected IEnumerable<int> GetMinutes()
    {
        var minutes = new List<int>();
        // Starts at 0 and stops below 60; a step of 15 gives 0, 15, 30, 45, and a step of 7 gives
        // 0, 7, … 56. Only times on these steps can be clicked.
        for (int i = 0; i < 60; i += MinuteStep)
        {
            minutes.Add(i);
        }
        return minutes;
    }

    /// <summary>
    /// Get computed class for start time button
    /// </summary>
    protected string GetStartTimeClass(bool isSelected)
    {
        // The start panel uses the primary colour and the end panel uses the success colour, so
        // the two sides can be told apart.
        return new CssBuilder()
            .AddClass("px-2 py-1 text-sm text-center cursor-pointer transition-all duration-150")
            .AddClass("bg-primary-600 text-white", isSelected)
            .AddClass("hover:bg-primary-50 dark:hover:bg-primary-950 dark:text-neutral-300", !isSelected)
            .Build();
    }

    /// <summary>
    /// Get computed class for end time button
    /// </summary>
    protected string GetEndTimeClass(bool isSelected)
    {
        return new CssBuilder()
            .AddClass("px-2 py-1 text-sm text-center cursor-pointer transition-all duration-150")
            .AddClass("bg-success-600 text-white", isSelected)
            .AddClass("hover:bg-success-50 dark:hover:bg-success-950 dark:text-neutral-300", !isSelected)
            .Build();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", ComputedContainerClass);
        builder.AddAttribute(2, "id", Id);
        // Stores the container element in ContainerRef during rendering.
        builder.AddElementReferenceCapture(3, element => ContainerRef = element);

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

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "flex items-center gap-2");

        // A fragment icon takes precedence over the plain text icon; at most one of the two is
        // rendered.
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
        builder.AddAttribute(21, "value", FormatRange());
        builder.AddAttribute(22, "placeholder", Placeholder);
        builder.AddAttribute(23, "disabled", Disabled);
        // Read-only so the text can only change through the dropdown lists; clicking or focusing
        // it opens the dropdown (a click toggle would close what focus just opened).
        builder.AddAttribute(24, "readonly", "readonly");
        // Clicking or focusing opens the dropdown, and blur is handed to the inherited handler.
        builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenDropdownAsync));
        builder.AddAttribute(26, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, HandleInputFocusAsync));
        builder.AddAttribute(27, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, HandleInputBlurAsync));
        // Keeps the input's click from reaching onclick handlers on ancestor elements.
        builder.AddEventStopPropagationAttribute(28, "onclick", true);
        builder.CloseElement();

        // The clear button appears only when there is something to clear and the control accepts
        // edits.
        if (Clearable && (Start.HasValue || End.HasValue) && !Disabled && !ReadOnly)
        {
            builder.OpenElement(29, "button");
            builder.AddAttribute(30, "type", "button");
            builder.AddAttribute(31, "class", "absolute right-2 top-1/2 -translate-y-1/2 text-neutral-400 dark:text-neutral-500 hover:text-neutral-600 dark:hover:text-neutral-300");
            builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearRangeAsync));
            builder.AddEventStopPropagationAttribute(33, "onclick", true);
            builder.AddMarkupContent(34, "<svg class=\"w-4 h-4\" fill=\"currentColor\" viewBox=\"0 0 20 20\"><path fill-rule=\"evenodd\" d=\"M4.293 4.293a1 1 0 011.414 0L10 8.586l4.293-4.293a1 1 0 111.414 1.414L11.414 10l4.293 4.293a1 1 0 01-1.414 1.414L10 11.414l-4.293 4.293a1 1 0 01-1.414-1.414L8.586 10 4.293 5.707a1 1 0 010-1.414z\" clip-rule=\"evenodd\"></path></svg>");
            builder.CloseElement();
        }

        if (IconEndFragment != null)
        {
            builder.OpenElement(35, "div");
            builder.AddContent(36, IconEndFragment);
            builder.CloseElement();
        }
        else if (!string.IsNullOrWhiteSpace(IconEnd))
        {
            builder.OpenElement(37, "span");
            builder.AddContent(38, IconEnd);
            builder.CloseElement();
        }

        builder.CloseElement();

        // The option panels are built only while the dropdown is open, so no hidden option markup
        // is left in the DOM when it is closed.
        if (IsOpen)
        {
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", ComputedDropdownClass);
            builder.AddAttribute(41, "style", ComputedDropdownStyle);

            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "p-4");

            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "grid grid-cols-2 gap-4");
            // The two panels get sequence numbers 46 and 47; each opens its own region, so their
            // inner numbering can start again at 0.
            RenderTimeSection(builder, 46, "Orario Inizio", isStart: true);
            RenderTimeSection(builder, 47, "Orario Fine", isStart: false);
            builder.CloseElement();

            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "mt-4 pt-3 border-t border-neutral-200 dark:border-neutral-700");
            builder.OpenElement(50, "button");
            builder.AddAttribute(51, "type", "button");
            builder.AddAttribute(52, "class", "w-full py-2 px-4 text-sm bg-primary-600 text-white hover:bg-primary-700 rounded transition-colors duration-150");
            builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ApplyTimeRangeAsync));
            builder.AddEventStopPropagationAttribute(54, "onclick", true);
            builder.AddContent(55, "Applica");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderTimeSection(RenderTreeBuilder builder, int sequence, string title, bool isStart)
    {
        // Chooses the style and the three select handlers for one side once, so a single rendering
        // path serves both start and end.
        Func<bool, string> getClass = isStart ? GetStartTimeClass : GetEndTimeClass;
        var selectedHour = isStart ? StartHour : EndHour;
        var selectedMinute = isStart ? StartMinute : EndMinute;
        var selectedPeriod = isStart ? StartPeriod : EndPeriod;
        Action<int> selectHour = isStart ? SelectStartHour : SelectEndHour;
        Action<int> selectMinute = isStart ? SelectStartMinute : SelectEndMinute;
        Action<string> selectPeriod = isStart ? SelectStartPeriod : SelectEndPeriod;

        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddMarkupContent(1, $"<div class=\"text-sm font-semibold text-neutral-700 dark:text-neutral-300 mb-2\">{title}</div>");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex gap-2");

        // Hours and minutes are shown with two digits, for example 9 as "09".
        RenderOptionColumn(builder, 4, "Ore", ScrollableListClass, GetHours(),
            hour => hour == selectedHour, getClass, selectHour, hour => hour.ToString("00"));

        RenderOptionColumn(builder, 5, "Min", ScrollableListClass, GetMinutes(),
            minute => minute == selectedMinute, getClass, selectMinute, minute => minute.ToString("00"));

        // The period column is left out in 24-hour mode, where the hour alone is enough.
        if (!Use24HourFormat)
        {
            RenderOptionColumn(builder, 6, "Per", PeriodListClass, Periods,
                period => period == selectedPeriod, getClass, selectPeriod, period => period);
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Generic column renderer shared by hours (int), minutes (int) and periods (string); the
    /// caller supplies how to test selection, style, handle a click and label each option.
    /// </summary>
    private void RenderOptionColumn<T>(
        RenderTreeBuilder builder,
        int sequence,
        string caption,
        string listClass,
        IEnumerable<T> options,
        Func<T, bool> isSelected,
        Func<bool, string> getClass,
        Action<T> onSelect,
        Func<T, string> getText)
    {
        // The region lets this column restart its sequence numbers at 0 while its caller keeps its
        // own numbering.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "flex-1");
        builder.AddMarkupContent(2, $"<div class=\"text-xs text-neutral-600 dark:text-neutral-400 mb-1 text-center\">{caption}</div>");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", listClass);

        // Every option reuses sequence numbers 5–9; inside the region this repetition is what the
        // diff expects for a list of elements.
        foreach (var option in options)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", getClass(isSelected(option)));
            // The foreach variable is new on each pass, so each lambda keeps its own option and a
            // click selects the option it was rendered for.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => onSelect(option)));
            builder.AddEventStopPropagationAttribute(8, "onclick", true);
            builder.AddContent(9, getText(option));
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private enum SelectionMode
    {
        Start,
        End
    }
}
