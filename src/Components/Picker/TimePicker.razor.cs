/*
 * Renders a read-only text input with a dropdown of hour, minute and, in 12-hour mode, AM/PM
 * columns, and converts between those picked parts and a TimeSpan or nullable TimeSpan bound
 * value. On every parameter set, the selected hour, minute and period are rebuilt from the current
 * value, or from the clock when there is none. Each option click writes one part and at once
 * recombines all three into a new time. That time goes to the base class only if it lies within
 * MinTime and MaxTime. FormatValue and TryParseValueFromString handle the text side, and
 * BuildRenderTree with its helpers draws the markup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using RalvoVio.UI.Components.Form;
using RalvoVio.UI.Components.Icon;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace RalvoVio.UI.Components.Picker;

/// <summary>
/// TimePicker component for selecting a time.
/// </summary>
/// <typeparam name="TValue">Type of the time value</typeparam>
public class TimePicker<TValue> : PickerBase<TValue>
{
    private const string OptionBaseClass = "px-3 py-2 text-center cursor-pointer transition-colors ";
    private const string OptionSelectedClass = "bg-primary-600 text-white";
    private const string OptionIdleClass = "hover:bg-primary-50 dark:hover:bg-primary-950 dark:text-neutral-300";
    private const string ColumnTitleClass = "text-xs font-semibold text-neutral-600 dark:text-neutral-400 mb-2 text-center";
    private const string ColumnListClass = "max-h-48 overflow-y-auto border border-neutral-200 dark:border-neutral-700 rounded";

    /// <summary>
    /// Static markup for the clear button's icon, inserted as raw content rather than built element
    /// by element.
    /// </summary>
    private const string ClearIconMarkup = "<svg class=\"w-4 h-4\" fill=\"currentColor\" viewBox=\"0 0 20 20\"><path fill-rule=\"evenodd\" d=\"M4.293 4.293a1 1 0 011.414 0L10 8.586l4.293-4.293a1 1 0 111.414 1.414L11.414 10l4.293 4.293a1 1 0 01-1.414 1.414L10 11.414l-4.293 4.293a1 1 0 01-1.414-1.414L8.586 10 4.293 5.707a1 1 0 010-1.414z\" clip-rule=\"evenodd\"></path></svg>";

    [Parameter] public TimeSpan? MinTime { get; set; }
    [Parameter] public TimeSpan? MaxTime { get; set; }
    /// <summary>
    /// Spacing between the listed minutes. With the default of 15, the list is 0, 15, 30 and 45. A
    /// zero or negative step is treated as 1 by GetMinutes.
    /// </summary>
    [Parameter] public int MinuteStep { get; set; } = 15;
    /// <summary>
    /// Picks both the hour range shown (0–23 or 1–12) and, when Format is empty at initialization,
    /// the default display format.
    /// </summary>
    [Parameter] public bool Use24HourFormat { get; set; } = true;

    /// <summary>
    /// In 12-hour mode, SelectedHour holds 1–12 and is combined with SelectedPeriod only when a new
    /// value is built.
    /// </summary>
    private int SelectedHour { get; set; }
    private int SelectedMinute { get; set; }
    private string SelectedPeriod { get; set; } = "AM";

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // A caller-supplied Format is kept. Only an empty one is filled in, and only once, so a
        // later change to Use24HourFormat does not change it.
        if (string.IsNullOrWhiteSpace(Format))
        {
            Format = Use24HourFormat ? "HH:mm" : "hh:mm tt";
        }

        InitializeSelectedTime();
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // Resyncing here means any new bound value from the parent overwrites the hour, minute and
        // period currently shown as selected.
        InitializeSelectedTime();
    }

    /// <summary>
    /// Returns null both for an empty value and for any TValue that is neither TimeSpan nor
    /// TimeSpan?, so callers cannot tell these cases apart.
    /// </summary>
    private TimeSpan? GetTimeSpanValue()
    {
        if (CurrentValue is null)
            return null;

        if (typeof(TValue) == typeof(TimeSpan))
            return (TimeSpan)(object)CurrentValue;

        if (typeof(TValue) == typeof(TimeSpan?))
            return (TimeSpan?)(object)CurrentValue;

        return null;
    }

    protected bool HasValue()
    {
        if (CurrentValue is null)
            return false;

        // A non-null non-nullable TimeSpan always counts as a value, including TimeSpan.Zero.
        if (typeof(TValue) == typeof(TimeSpan))
            return true;

        if (typeof(TValue) == typeof(TimeSpan?))
            return ((TimeSpan?)(object)CurrentValue).HasValue;

        return false;
    }

    private void InitializeSelectedTime()
    {
        // With no usable value, the current local time of day seeds the selection, so the dropdown
        // opens on the present hour and minute.
        var timeToUse = GetTimeSpanValue() ?? DateTime.Now.TimeOfDay;

        if (Use24HourFormat)
        {
            SelectedHour = timeToUse.Hours;
        }
        else
        {
            // Maps 0–23 to 1–12. For example, 13:05 gives hour 1 with PM, and 00:30 gives hour 12
            // with AM.
            SelectedHour = timeToUse.Hours % 12;
            if (SelectedHour == 0)
                SelectedHour = 12;

            SelectedPeriod = timeToUse.Hours >= 12 ? "PM" : "AM";
        }

        // Minutes are copied as they are, so 10:07 with a step of 15 selects 7, which has no
        // matching entry in the minute list.
        SelectedMinute = timeToUse.Minutes;
    }

    protected override string FormatValue(TValue? value)
    {
        if (value is null)
            return string.Empty;

        TimeSpan? timeSpan = null;

        if (typeof(TValue) == typeof(TimeSpan))
            timeSpan = (TimeSpan)(object)value;
        else if (typeof(TValue) == typeof(TimeSpan?))
            timeSpan = (TimeSpan?)(object)value;

        if (timeSpan == null)
            return string.Empty;

        // Adding to today's date lets DateTime format strings such as "hh:mm tt" be used, since
        // TimeSpan formatting has no AM/PM specifier. A span of 25 hours rolls into the next day
        // and shows as 01:00 with "HH:mm".
        var dateTime = DateTime.Today.Add(timeSpan.Value);
        return dateTime.ToString(Format, CultureInfo.CurrentCulture);
    }

    protected override bool TryParseValueFromString(string? value, [NotNullWhen(true)] out TValue? result, [NotNullWhen(false)] out string? validationErrorMessage)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            // An empty entry is a valid null only for the nullable type. A plain TimeSpan reports
            // a required-field message instead.
            if (typeof(TValue) == typeof(TimeSpan?))
            {
                result = default;
                validationErrorMessage = string.Empty;
                return true;
            }

            result = default;
            validationErrorMessage = "Il campo è obbligatorio";
            return false;
        }

        // TimeSpan.TryParse reads culture-aware forms like "13:30" or "1.02:00:00". The configured
        // Format is used only in the failure message.
        if (TimeSpan.TryParse(value, out var timeSpan))
        {
            if (typeof(TValue) == typeof(TimeSpan))
            {
                result = (TValue)(object)timeSpan;
            }
            else if (typeof(TValue) == typeof(TimeSpan?))
            {
                // The boxed TimeSpan unboxes to TimeSpan? as well, so both branches use the same
                // cast.
                result = (TValue)(object)timeSpan;
            }
            else
            {
                result = default;
                validationErrorMessage = "Tipo non supportato";
                return false;
            }

            validationErrorMessage = string.Empty;
            return true;
        }

        result = default;
        validationErrorMessage = $"Il formato deve essere: {Format}";
        return false;
    }

    protected async Task SelectHourAsync(int hour)
    {
        SelectedHour = hour;
        await UpdateTimeValueAsync();
    }

    protected async Task SelectMinuteAsync(int minute)
    {
        SelectedMinute = minute;
        await UpdateTimeValueAsync();
    }

    protected async Task SelectPeriodAsync(string period)
    {
        SelectedPeriod = period;
        await UpdateTimeValueAsync();
    }

    private async Task UpdateTimeValueAsync()
    {
        // Converts the 12-hour selection back to 0–23. For example, 3 PM gives 15, 12 PM stays 12,
        // and 12 AM gives 0.
        int hourToUse = SelectedHour;
        if (!Use24HourFormat)
        {
            if (SelectedPeriod == "PM" && SelectedHour != 12)
                hourToUse = SelectedHour + 12;
            else if (SelectedPeriod == "AM" && SelectedHour == 12)
                hourToUse = 0;
        }

        // Seconds are always zero, so any seconds in the previous value are dropped on the first
        // click.
        var newTime = new TimeSpan(hourToUse, SelectedMinute, 0);

        // A time outside the allowed range is ignored. The bound value stays as it was, while the
        // clicked part remains selected in the dropdown.
        if (!IsTimeDisabled(newTime))
        {
            TValue? convertedValue;

            if (typeof(TValue) == typeof(TimeSpan))
                convertedValue = (TValue)(object)newTime;
            else if (typeof(TValue) == typeof(TimeSpan?))
                convertedValue = (TValue)(object)newTime;
            else
                return;

            // The value is committed on every click, so the dropdown need not be applied to take
            // effect.
            await HandleValueChangeAsync(convertedValue);
        }
    }

    protected async Task ApplyTimeAsync()
    {
        // The value is already stored by the option clicks. Applying only closes the dropdown.
        await CloseDropdownAsync();
    }

    /// <summary>
    /// Both bounds are inclusive, and a missing bound means no limit on that side.
    /// </summary>
    protected bool IsTimeDisabled(TimeSpan time)
    {
        if (MinTime.HasValue && time < MinTime.Value)
            return true;

        if (MaxTime.HasValue && time > MaxTime.Value)
            return true;

        return false;
    }

    protected IEnumerable<int> GetHours()
    {
        if (Use24HourFormat)
            return Enumerable.Range(0, 24);
        else
            return Enumerable.Range(1, 12);
    }

    protected IEnumerable<int> GetMinutes()
    {
        var minutes = new List<int>();
        // The loop stops before 60. A step of 7 gives 0, 7, …, 56, and any step of 60 or more
        // gives only 0.
        var step = MinuteStep > 0 ? MinuteStep : 1;
        for (int i = 0; i < 60; i += step)
        {
            minutes.Add(i);
        }
        return minutes;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", ComputedContainerClass);
        // The rendered container element is stored in ContainerRef for use by the base class.
        builder.AddElementReferenceCapture(3, reference => ContainerRef = reference);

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

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "flex items-center gap-2");

        RenderStartIcon(builder);

        builder.OpenElement(20, "input");
        builder.AddAttribute(21, "id", InputId);
        builder.AddAttribute(22, "type", "text");
        builder.AddAttribute(23, "class", ComputedInputClass);
        builder.AddAttribute(24, "value", DisplayText);
        builder.AddAttribute(25, "placeholder", Placeholder);
        builder.AddAttribute(26, "disabled", Disabled);
        // The input is read-only, so a value can only be picked from the dropdown or removed by
        // the clear button, not typed.
        builder.AddAttribute(27, "readonly", "readonly");
        // Focus opens the dropdown too, so a click only opens it; a toggle would close it again.
        builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenDropdownAsync));
        builder.AddAttribute(29, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, HandleInputFocusAsync));
        builder.AddAttribute(30, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, HandleInputBlurAsync));
        // Stops the click from reaching enclosing elements, whose handlers could otherwise react
        // to the same click that opened the dropdown.
        builder.AddEventStopPropagationAttribute(31, "onclick", true);
        builder.AddAttribute(32, "aria-label", AriaLabel);
        builder.AddAttribute(33, "aria-describedby", AriaDescribedBy);
        builder.CloseElement();

        // The clear button appears only when there is a value and the field is editable and not in
        // display-only mode.
        if (Clearable && HasValue() && !Disabled && !ReadOnly && !IsDisplayOnly)
        {
            builder.OpenElement(34, "button");
            builder.AddAttribute(35, "type", "button");
            builder.AddAttribute(36, "class", "absolute right-2 top-1/2 -translate-y-1/2 text-neutral-400 dark:text-neutral-500 hover:text-neutral-600 dark:hover:text-neutral-300");
            builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearValueAsync));
            builder.AddEventStopPropagationAttribute(38, "onclick", true);
            builder.AddMarkupContent(39, ClearIconMarkup);
            builder.CloseElement();
        }

        RenderEndIcon(builder);

        builder.CloseElement();

        // The dropdown subtree exists only while open, so the option lists are rebuilt from the
        // current selection each time it opens.
        if (IsOpen)
        {
            RenderDropdown(builder);
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Only the first available start icon is drawn. A fragment wins over an icon name, which wins
    /// over plain text.
    /// </summary>
    private void RenderStartIcon(RenderTreeBuilder builder)
    {
        if (IconStartFragment != null)
        {
            builder.OpenElement(13, "div");
            builder.AddContent(14, IconStartFragment);
            builder.CloseElement();
        }
        else if (IconStartName.HasValue)
        {
            builder.OpenComponent<Icon.Icon>(15);
            builder.AddComponentParameter(16, "Name", IconStartName.Value);
            builder.AddComponentParameter(17, "Size", Enums.Size.Sm);
            builder.CloseComponent();
        }
        else if (!string.IsNullOrWhiteSpace(IconStart))
        {
            builder.OpenElement(18, "span");
            builder.AddContent(19, IconStart);
            builder.CloseElement();
        }
    }

    private void RenderEndIcon(RenderTreeBuilder builder)
    {
        if (IconEndFragment != null)
        {
            builder.OpenElement(38, "div");
            builder.AddContent(39, IconEndFragment);
            builder.CloseElement();
        }
        else if (!string.IsNullOrWhiteSpace(IconEnd))
        {
            builder.OpenElement(40, "span");
            builder.AddContent(41, IconEnd);
            builder.CloseElement();
        }
    }

    private void RenderDropdown(RenderTreeBuilder builder)
    {
        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", ComputedDropdownClass);
        builder.AddAttribute(44, "style", ComputedDropdownStyle);

        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "p-4");

        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "flex gap-2");

        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "flex-1");
        RenderColumnTitle(builder, "Ore");
        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "class", ColumnListClass);
        foreach (var hour in GetHours())
        {
            // The foreach variable is new for each pass, so each lambda selects its own hour. The
            // "00" format shows 9 as 09.
            RenderOption(builder, hour == SelectedHour, hour.ToString("00"), () => SelectHourAsync(hour));
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "class", "flex-1");
        RenderColumnTitle(builder, "Minuti");
        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", ColumnListClass);
        foreach (var minute in GetMinutes())
        {
            RenderOption(builder, minute == SelectedMinute, minute.ToString("00"), () => SelectMinuteAsync(minute));
        }
        builder.CloseElement();
        builder.CloseElement();

        // The AM/PM column is shown only in 12-hour mode, matching the period handling in
        // UpdateTimeValueAsync.
        if (!Use24HourFormat)
        {
            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "flex-1");
            RenderColumnTitle(builder, "Periodo");
            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "border border-neutral-200 dark:border-neutral-700 rounded");
            foreach (var period in new[] { "AM", "PM" })
            {
                RenderOption(builder, period == SelectedPeriod, period, () => SelectPeriodAsync(period));
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();

        builder.OpenElement(81, "div");
        builder.AddAttribute(82, "class", "mt-4 pt-3 border-t border-neutral-200 dark:border-neutral-700");
        builder.OpenElement(83, "button");
        builder.AddAttribute(84, "type", "button");
        builder.AddAttribute(85, "class", "w-full py-2 px-4 text-sm bg-primary-600 text-white hover:bg-primary-700 rounded transition-colors duration-150");
        builder.AddAttribute(86, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ApplyTimeAsync));
        builder.AddEventStopPropagationAttribute(87, "onclick", true);
        builder.AddContent(88, "Applica");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderColumnTitle(RenderTreeBuilder builder, string title)
    {
        builder.OpenElement(100, "div");
        builder.AddAttribute(101, "class", ColumnTitleClass);
        builder.AddContent(102, title);
        builder.CloseElement();
    }

    /// <summary>
    /// Shared by all three columns. The selected entry gets the highlighted classes, and every
    /// other entry gets the hover classes.
    /// </summary>
    private void RenderOption(RenderTreeBuilder builder, bool isSelected, string text, Func<Task> onSelect)
    {
        builder.OpenElement(110, "div");
        builder.AddAttribute(111, "class", OptionBaseClass + (isSelected ? OptionSelectedClass : OptionIdleClass));
        builder.AddAttribute(112, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onSelect));
        // Keeps an option click from reaching enclosing elements, so picking a value does not also
        // trigger their click handlers.
        builder.AddEventStopPropagationAttribute(113, "onclick", true);
        builder.AddContent(114, text);
        builder.CloseElement();
    }
}
