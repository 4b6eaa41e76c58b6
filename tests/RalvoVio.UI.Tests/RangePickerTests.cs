/*
 * Drives the date, date-time and time range pickers the way a user would, with focus, clicks,
 * typed text and blur, then checks the committed ranges, the component's Start and End, and the
 * input's value text. Every OnRangeChange lands in one list, so `_ranges[^1]` is the latest commit
 * and an empty list means nothing was committed. The constructor switches to the invariant culture
 * and Dispose restores the earlier one, so parsing and formatting don't depend on the machine.
 * ClickText and IsOpen come from PickerTests through the static import.
 */
using System.Globalization;
using RalvoVio.UI.Components.Picker;
using static RalvoVio.UI.Tests.PickerTests;

namespace RalvoVio.UI.Tests;

/// <summary>
/// Range pickers (J20 DateRangePicker, J22 DateTimeRangePicker, J24 TimeRangePicker) on
/// RangePickerBase, used unbound with OnRangeChange, in the invariant culture.
/// </summary>
public class RangePickerTests : LibraryTestContext
{
    /// <summary>
    /// Captures the culture active before the constructor changes it, so Dispose can put it back
    /// for the tests that follow.
    /// </summary>
    private readonly CultureInfo _culture = CultureInfo.CurrentCulture;
    private readonly List<(DateTime? Start, DateTime? End)> _ranges = new();

    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts in the invariant culture.
    /// </summary>
    public RangePickerTests() => CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

    protected override void Dispose(bool disposing)
    {
        // Restored before the base dispose so the culture change does not leak into other test
        // classes.
        CultureInfo.CurrentCulture = _culture;
        base.Dispose(disposing);
    }

    /// <summary>
    /// Starts every date range test from 1–5 March 2024 and records each commit; `more` adds
    /// test-specific parameters such as a format, MaxDate or ReadOnly after these.
    /// </summary>
    private IRenderedComponent<DateRangePicker> RenderMarch(Action<ComponentParameterCollectionBuilder<DateRangePicker>>? more = null)
        => Render<DateRangePicker>(p =>
        {
            p.Add(x => x.Start, new DateTime(2024, 3, 1)).Add(x => x.End, new DateTime(2024, 3, 5))
             .Add(x => x.OnRangeChange, r => _ranges.Add(r));
            more?.Invoke(p);
        });

    [Fact]
    public void DateRangePicker_NewRangeDropsOldEnd()
    {
        var cut = RenderMarch();

        cut.Find("input").Focus();
        // The first day click begins a new range, and the picker stays open to wait for the second
        // day.
        ClickText(cut, "button", "20");
        Assert.True(IsOpen(cut));
        // A second day earlier than the first still gives an ordered range, 10–20 rather than
        // 20–10, and this click closes the picker.
        ClickText(cut, "button", "10");

        // The old end, 5 March, is discarded rather than kept as the new end.
        Assert.Equal((new DateTime(2024, 3, 10), new DateTime(2024, 3, 20)), _ranges[^1]);
        Assert.Equal(new DateTime(2024, 3, 20), cut.Instance.End);
        Assert.False(IsOpen(cut));
        // Unbound, the text follows the new range, so a blur keeps it.
        Assert.Equal("10/03/2024 - 20/03/2024", cut.Find("input").GetAttribute("value"));
        // A blur over unchanged text must not re-parse it into a different start.
        cut.Find("input").Blur();
        Assert.Equal(new DateTime(2024, 3, 10), cut.Instance.Start);
    }

    [Fact]
    public void DateRangePicker_ClearAfterHalfPickStartsNewRange()
    {
        var cut = RenderMarch();

        cut.Find("input").Click();
        ClickText(cut, "button", "20");
        // The clear button drops the half-picked 20, so the next click starts over instead of
        // completing 10–20.
        cut.Find("button.absolute").Click();
        cut.Find("input").Click();
        ClickText(cut, "button", "10");

        // The end stays null because only one day has been picked since the clear.
        Assert.Equal((new DateTime(2024, 3, 10), (DateTime?)null), _ranges[^1]);
    }

    [Fact]
    public void DateRangePicker_TypedDashFormatCommitsAndOutOfRangeIsRefused()
    {
        int focus = 0, blur = 0;
        var cut = RenderMarch(p => p.Add(x => x.DateFormat, "yyyy-MM-dd").Add(x => x.MaxDate, new DateTime(2024, 3, 31))
            .Add(x => x.OnFocus, _ => focus++).Add(x => x.OnBlur, _ => blur++));

        // A focus and blur with no typing raise each event once and commit nothing.
        cut.Find("input").Focus();
        cut.Find("input").Blur();
        Assert.Empty(_ranges);
        Assert.Equal((1, 1), (focus, blur));

        // The typed ends are in reverse order, 12 then 8, and the blur commits them swapped as
        // 8–12.
        cut.Find("input").Input("2024-03-12 - 2024-03-08");
        cut.Find("input").Blur();
        Assert.Equal((new DateTime(2024, 3, 8), new DateTime(2024, 3, 12)), _ranges[^1]);

        // The end, 2 April, is past MaxDate, 31 March, so this blur commits nothing and the text
        // goes back to the last committed range.
        cut.Find("input").Input("2024-03-08 - 2024-04-02");
        cut.Find("input").Blur();
        Assert.Single(_ranges);
        Assert.Equal("2024-03-08 - 2024-03-12", cut.Find("input").GetAttribute("value"));
    }

    [Fact]
    public void DateRangePicker_ReadOnlyRefusesTypedText()
    {
        var cut = RenderMarch(p => p.Add(x => x.ReadOnly, true));

        // ReadOnly reaches the input as the readonly attribute, and typed text is then ignored on
        // blur.
        Assert.True(cut.Find("input").HasAttribute("readonly"));
        cut.Find("input").Input("10/03/2024 - 12/03/2024");
        cut.Find("input").Blur();
        Assert.Empty(_ranges);
        Assert.Equal(new DateTime(2024, 3, 1), cut.Instance.Start);
    }

    [Fact]
    public void DateTimeRangePicker_StartAndEndSetAfterApplica()
    {
        var cut = Render<DateTimeRangePicker>(p => p
            .Add(x => x.Start, new DateTime(2024, 3, 1, 8, 0, 0))
            .Add(x => x.End, new DateTime(2024, 3, 20, 18, 0, 0))
            .Add(x => x.OnRangeChange, r => _ranges.Add(r)));

        cut.Find("input").Focus();
        // Day 4 replaces the start date, and the hour cell 10 replaces its hour: 1 March 08:00
        // becomes 4 March 10:00.
        ClickText(cut, "button", "4");
        ClickText(cut, "div", "10");
        // The clicked hour is highlighted, showing that the hour click took effect before the
        // switch to the end.
        Assert.Contains("bg-blue-600", cut.FindAll("div").First(d => d.TextContent.Trim() == "10").ClassName);
        // After "Vai a Fine", day 8 changes only the end's date, so 20 March 18:00 becomes 8 March
        // 18:00, and "Applica" commits both ends and closes.
        ClickText(cut, "button", "Vai a Fine");
        ClickText(cut, "button", "8");
        ClickText(cut, "button", "Applica");

        Assert.False(IsOpen(cut));
        Assert.Equal(new DateTime(2024, 3, 4, 10, 0, 0), cut.Instance.Start);
        Assert.Equal(new DateTime(2024, 3, 8, 18, 0, 0), cut.Instance.End);
        Assert.Equal((cut.Instance.Start, cut.Instance.End), _ranges[^1]);
    }

    [Fact]
    public void DateTimeRangePicker_AfterClearTheNextDayIsTheStart()
    {
        var cut = Render<DateTimeRangePicker>(p => p
            .Add(x => x.Start, new DateTime(2024, 3, 1, 8, 0, 0))
            .Add(x => x.OnRangeChange, r => _ranges.Add(r)));

        cut.Find("input").Focus();
        ClickText(cut, "button", "4");
        // Clearing after the start click empties the range, so day 11 becomes the start instead of
        // an end.
        cut.Find("button.absolute").Click();
        cut.Find("input").Focus();
        ClickText(cut, "button", "11");

        // Only the date is checked because this test does not fix the time part of the new start.
        Assert.Equal(new DateTime(2024, 3, 11), cut.Instance.Start?.Date);
        Assert.Null(cut.Instance.End);
    }

    [Fact]
    public void DateTimeRangePicker_BlurWithoutTypingAndTypedOutOfRange()
    {
        var cut = Render<DateTimeRangePicker>(p => p
            .Add(x => x.Start, new DateTime(2024, 3, 1, 8, 0, 0))
            .Add(x => x.End, new DateTime(2024, 3, 2, 18, 0, 0))
            .Add(x => x.MaxDateTime, new DateTime(2024, 3, 2, 20, 0, 0))
            .Add(x => x.OnRangeChange, r => _ranges.Add(r)));

        cut.Find("input").Focus();
        cut.Find("input").Blur();
        Assert.Empty(_ranges);

        // The end, 21:00, is past MaxDateTime, 20:00 on 2 March, so nothing commits and the text
        // reverts to the 18:00 end.
        cut.Find("input").Input("01/03/2024 08:00 - 02/03/2024 21:00");
        cut.Find("input").Blur();
        Assert.Empty(_ranges);
        Assert.Equal("01/03/2024 08:00 - 02/03/2024 18:00", cut.Find("input").GetAttribute("value"));

        // Both ends fall inside the limit, and the minutes 15 and 45 survive parsing into the
        // committed range.
        cut.Find("input").Input("01/03/2024 09:15 - 02/03/2024 19:45");
        cut.Find("input").Blur();
        Assert.Equal((new DateTime(2024, 3, 1, 9, 15, 0), new DateTime(2024, 3, 2, 19, 45, 0)), _ranges[^1]);
    }

    [Fact]
    public void TimeRangePicker_PickStartAndEnd()
    {
        var times = new List<(TimeSpan? Start, TimeSpan? End)>();
        int focus = 0, blur = 0;
        var cut = Render<TimeRangePicker>(p => p.Add(x => x.OnRangeChange, r => times.Add(r))
            .Add(x => x.OnFocus, _ => focus++).Add(x => x.OnBlur, _ => blur++));

        cut.Find("input").Focus();
        cut.Find("input").Click();
        Assert.True(IsOpen(cut));
        // "08" sets the start hour; Last picks the final "30" cell, which sets the end minutes,
        // and the end hour 17 comes without a click, as the expected 17:30 shows.
        ClickText(cut, "div", "08");
        cut.FindAll("div").Last(d => d.TextContent.Trim() == "30").Click();
        ClickText(cut, "button", "Applica");

        Assert.Equal((new TimeSpan(8, 0, 0), new TimeSpan(17, 30, 0)), times[^1]);
        Assert.Equal("08:00 - 17:30", cut.Find("input").GetAttribute("value"));
        Assert.False(IsOpen(cut));
        cut.Find("input").Blur();
        // The Click and the Apply between focus and blur raise no extra focus or blur events.
        Assert.Equal((1, 1), (focus, blur));
    }
}
