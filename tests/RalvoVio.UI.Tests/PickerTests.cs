/*
 * Tests for DatePicker, DateTimePicker and TimePicker. Each test renders a picker with a bound
 * value and event counters, then drives focus, clicks on day, hour and minute cells, the "Applica"
 * button, typed text and blur. It checks the bound value, the text in the input and whether the
 * popup is open. The constructor sets the current culture to invariant and Dispose restores it.
 * ClickText and IsOpen are shared helpers that find elements by exact text and detect the single
 * popup layer.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using RalvoVio.UI.Components.Picker;

namespace RalvoVio.UI.Tests;

/// <summary>
/// Single-value pickers (J19 DatePicker, J21 DateTimePicker, J23 TimePicker) on PickerBase.
/// Formats are read in the invariant culture, so "dd/MM/yyyy HH:mm" reads "01/02/2024 14:30".
/// </summary>
public class PickerTests : LibraryTestContext
{
    /// <summary>
    /// The culture at construction is saved so Dispose can put it back after each test.
    /// </summary>
    private readonly CultureInfo _culture = CultureInfo.CurrentCulture;

    public PickerTests() => CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

    protected override void Dispose(bool disposing)
    {
        CultureInfo.CurrentCulture = _culture;
        // The culture is restored before base disposal.
        base.Dispose(disposing);
    }

    /// <summary>
    /// First throws when no element of the selector has exactly that trimmed text.
    /// </summary>
    internal static void ClickText<T>(IRenderedComponent<T> cut, string selector, string text) where T : IComponent
        => cut.FindAll(selector).First(e => e.TextContent.Trim() == text).Click();

    /// <summary>
    /// The popup counts as open only when exactly one div.z-50 exists.
    /// </summary>
    internal static bool IsOpen<T>(IRenderedComponent<T> cut) where T : IComponent => cut.FindAll("div.z-50").Count == 1;

    [Fact]
    public async Task DatePicker_FocusPickClearAndOutsideClick()
    {
        // The dropdown module is mocked so addClickOutsideListener returns a known id,
        // "listener-1", that can be checked on removal.
        var module = JSInterop.SetupModule("./_content/RalvoVio.UI/dropdown.js");
        module.Setup<string>("addClickOutsideListener", _ => true).SetResult("listener-1");
        DateTime? value = new DateTime(2024, 3, 5);
        int focus = 0, open = 0, close = 0, clear = 0;
        var cut = Render<DatePicker<DateTime?>>(p => p
            .Bind(x => x.Value, value, v => value = v)
            .Add(x => x.OnFocus, _ => focus++)
            .Add(x => x.OnOpen, () => open++)
            .Add(x => x.OnClose, () => close++)
            .Add(x => x.OnClear, () => clear++));

        cut.Find("input").Focus();
        Assert.True(IsOpen(cut));
        Assert.Equal((1, 1), (focus, open));
        var add = module.VerifyInvoke("addClickOutsideListener");
        // The third argument names the .NET method the listener calls back.
        Assert.Equal("OnClickOutside", add.Arguments[2]);

        // Picking day 20 sets 20 March 2024, closes the popup, and removes the listener by its id.
        ClickText(cut, "button", "20");
        Assert.Equal(new DateTime(2024, 3, 20), value);
        Assert.False(IsOpen(cut));
        Assert.Equal(1, close);
        Assert.Equal("listener-1", module.VerifyInvoke("removeClickOutsideListener").Arguments[0]);

        // The absolute-positioned button clears the value to null and raises OnClear.
        cut.Find("button.absolute").Click();
        Assert.Null(value);
        Assert.Equal(1, clear);

        cut.Find("input").Click();
        Assert.True(IsOpen(cut));
        // The callback is called directly, as the listener would call it, and it closes the popup.
        await cut.InvokeAsync(() => cut.Instance.OnClickOutside());
        Assert.False(IsOpen(cut));
        Assert.Equal(2, close);
    }

    [Fact]
    public void DatePicker_TypedTextCommitsOnBlurAndOutOfRangeIsRefused()
    {
        DateTime? value = new DateTime(2024, 3, 5);
        int blur = 0;
        var cut = Render<DatePicker<DateTime?>>(p => p
            .Bind(x => x.Value, value, v => value = v)
            .Add(x => x.MinDate, new DateTime(2024, 3, 1))
            .Add(x => x.MaxDate, new DateTime(2024, 3, 31))
            .Add(x => x.OnBlur, _ => blur++));

        // A parent re-render with the same value (as from OnFocus) keeps the text being typed.
        cut.Find("input").Input("10/03/2024");
        // value still holds 5 March here, so the parent passes an unchanged value.
        cut.Render(p => p.Add(x => x.Value, value));
        cut.Find("input").Blur();
        Assert.Equal(new DateTime(2024, 3, 10), value);
        Assert.Equal(1, blur);

        // A date after MaxDate is refused on blur: the value stays 10 March and the input text
        // goes back to "10/03/2024".
        cut.Find("input").Input("15/04/2024");
        cut.Find("input").Blur();
        Assert.Equal(new DateTime(2024, 3, 10), value);
        Assert.Equal("10/03/2024", cut.Find("input").GetAttribute("value"));
    }

    [Fact]
    public void DatePicker_OnlyMaxDateLongAgoListsYearsUpToIt()
    {
        var cut = Render<DatePicker<DateTime?>>(p => p
            .Add(x => x.Value, new DateTime(1985, 3, 5))
            .Add(x => x.MaxDate, new DateTime(1990, 6, 30)));

        cut.Find("input").Click();
        // The bold header button opens the year list.
        cut.Find("button.font-semibold").Click();

        // Range(1980, 11) gives 1980 to 1990, so the list ends at MaxDate's year.
        Assert.Equal(Enumerable.Range(1980, 11).Select(y => y.ToString()), cut.FindAll("option").Select(o => o.TextContent));
    }

    [Fact]
    public void DateTimePicker_BlurWithoutTypingKeepsTimeAndPickKeepsIt()
    {
        DateTime? value = new DateTime(2024, 2, 1, 14, 30, 45);
        int changes = 0, blur = 0;
        var cut = Render<DateTimePicker<DateTime?>>(p => p
            .Bind(x => x.Value, value, v => value = v)
            .Add(x => x.OnChange, _ => changes++)
            .Add(x => x.OnBlur, _ => blur++));

        cut.Find("input").Focus();
        // Blurring without typing must keep the seconds and raise no OnChange.
        cut.Find("input").Blur();
        Assert.Equal(new DateTime(2024, 2, 1, 14, 30, 45), value);
        Assert.Equal((0, 1), (changes, blur));

        ClickText(cut, "button", "10");
        ClickText(cut, "button", "Applica");
        // Picking day 10 and applying keeps 14:30 but drops the seconds, giving 14:30:00.
        Assert.Equal(new DateTime(2024, 2, 10, 14, 30, 0), value);
        Assert.False(IsOpen(cut));
    }

    [Fact]
    public void DateTimePicker_TypedTextOutsideMaxIsRefused()
    {
        DateTime? value = new DateTime(2024, 2, 1, 14, 30, 0);
        var cut = Render<DateTimePicker<DateTime?>>(p => p
            .Bind(x => x.Value, value, v => value = v)
            .Add(x => x.MaxDateTime, new DateTime(2024, 2, 1, 18, 0, 0)));

        // 19:00 is past MaxDateTime 18:00, so the value and the shown text stay at 14:30.
        cut.Find("input").Input("01/02/2024 19:00");
        cut.Find("input").Blur();
        Assert.Equal(new DateTime(2024, 2, 1, 14, 30, 0), value);
        Assert.Equal("01/02/2024 14:30", cut.Find("input").GetAttribute("value"));

        // 17:15 is inside the limit and is taken on blur.
        cut.Find("input").Input("01/02/2024 17:15");
        cut.Find("input").Blur();
        Assert.Equal(new DateTime(2024, 2, 1, 17, 15, 0), value);
    }

    [Fact]
    public void TimePicker_Hour10ThenMinute30Gives1030()
    {
        TimeSpan? value = null;
        int focus = 0, blur = 0;
        var cut = Render<TimePicker<TimeSpan?>>(p => p
            .Bind(x => x.Value, value, v => value = v)
            .Add(x => x.OnFocus, _ => focus++)
            .Add(x => x.OnBlur, _ => blur++));

        cut.Find("input").Focus();
        cut.Find("input").Click();
        Assert.True(IsOpen(cut));
        // The hour cell is clicked before the minute cell, and Applica commits 10:30.
        ClickText(cut, "div", "10");
        ClickText(cut, "div", "30");
        ClickText(cut, "button", "Applica");
        cut.Find("input").Blur();
        Assert.Equal(new TimeSpan(10, 30, 0), value);
        Assert.False(IsOpen(cut));
        Assert.Equal((1, 1), (focus, blur));
    }

    [Fact]
    public void DisplayOnlyText_IsShownAndDoesNotOpen()
    {
        DateTime? day = new DateTime(2024, 3, 5);
        TimeSpan? hour = new TimeSpan(9, 0, 0);
        // Text replaces the shown value, and the time picker with Text does not open on click.
        var date = Render<DatePicker<DateTime?>>(p => p
            .Bind(x => x.Value, day, v => day = v).Add(x => x.Text, "Sempre"));
        var time = Render<TimePicker<TimeSpan?>>(p => p
            .Bind(x => x.Value, hour, v => hour = v).Add(x => x.Text, "Tutto il giorno"));

        Assert.Equal("Sempre", date.Find("input").GetAttribute("value"));
        Assert.Equal("Tutto il giorno", time.Find("input").GetAttribute("value"));
        time.Find("input").Click();
        Assert.False(IsOpen(time));

        // Once Text is empty, the bound date is shown again as "05/03/2024".
        date.Render(p => p.Add(x => x.Text, ""));
        Assert.Equal("05/03/2024", date.Find("input").GetAttribute("value"));
    }

    [Fact]
    public void UnboundPickers_ShowWhatIsPickedAndCleared_AndABlurKeepsIt()
    {
        var date = Render<DatePicker<DateTime?>>(p => p.Add(x => x.DefaultValue, new DateTime(2024, 3, 5)));
        date.Find("input").Focus();
        // An unbound picker shows what is picked, keeps it after blur, and clears to an empty box.
        ClickText(date, "button", "20");
        Assert.Equal("20/03/2024", date.Find("input").GetAttribute("value"));
        date.Find("input").Blur();
        Assert.Equal(new DateTime(2024, 3, 20), date.Instance.Value);
        date.Find("button.absolute").Click();
        Assert.Equal("", date.Find("input").GetAttribute("value"));

        var dateTime = Render<DateTimePicker<DateTime?>>(p => p.Add(x => x.DefaultValue, new DateTime(2024, 3, 5, 10, 0, 0)));
        dateTime.Find("input").Click();
        ClickText(dateTime, "button", "20");
        // The date-time text begins with the picked date; the time part follows it.
        Assert.StartsWith("20/03/2024", dateTime.Find("input").GetAttribute("value"));
    }
}
