using Microsoft.AspNetCore.Components;
using RalvoVio.UI.Components.ColorPicker;
using RalvoVio.UI.Components.Input;
using RalvoVio.UI.Components.Picker;

namespace RalvoVio.UI.Tests;

/// <summary>
/// Faults seen in the example app in a browser that markup can show.
/// </summary>
public class BrowserFoundTests : LibraryTestContext
{
    // The clear button is centred on the box it sits in (absolute, top-1/2); with the label inside
    // that box it lands on the input's top border, and a DateRangePicker's label sat beside the input.
    private static void AssertLabelAboveClearBox<T>(IRenderedComponent<T> cut) where T : IComponent
    {
        var box = cut.Find("button.absolute").Closest(".relative")!;
        Assert.Empty(box.QuerySelectorAll("label"));
        Assert.Equal("Label", cut.Find("label").TextContent.Trim());
    }

    [Fact]
    public void Pickers_WithLabel_LabelIsAboveTheInputBox()
    {
        DateTime? date = new DateTime(2024, 3, 5);
        TimeSpan? time = new TimeSpan(9, 30, 0);
        AssertLabelAboveClearBox(Render<DatePicker<DateTime?>>(p => p.Add(x => x.Label, "Label").Add(x => x.Value, date)));
        AssertLabelAboveClearBox(Render<DateTimePicker<DateTime?>>(p => p.Add(x => x.Label, "Label").Add(x => x.Value, date)));
        AssertLabelAboveClearBox(Render<TimePicker<TimeSpan?>>(p => p.Add(x => x.Label, "Label").Add(x => x.Value, time)));
        AssertLabelAboveClearBox(Render<DateRangePicker>(p => p.Add(x => x.Label, "Label").Add(x => x.Start, date!.Value)));
        AssertLabelAboveClearBox(Render<DateTimeRangePicker>(p => p.Add(x => x.Label, "Label").Add(x => x.Start, date!.Value)));
        AssertLabelAboveClearBox(Render<TimeRangePicker>(p => p.Add(x => x.Label, "Label").Add(x => x.Start, time!.Value)));
    }

    // The swatch sat under the text box that follows it, and its checkerboard was painted over the colour.
    [Fact]
    public void ColorPicker_SwatchIsAboveTheInputAndShowsItsColourOnTop()
    {
        var swatch = Render<ColorPicker>(p => p.Add(x => x.Value, "#ff0000")).Find("div[style]");
        Assert.Contains("z-10", swatch.ClassList);
        Assert.Contains("background-image: linear-gradient(#ff0000, #ff0000), linear-gradient(45deg", swatch.GetAttribute("style"));
    }

    // An int box without Min/Max got min="0" max="0", so the arrow keys and spinner could not step.
    [Fact]
    public void NumericInput_OfInt_GetsOnlyTheLimitsItIsGiven()
    {
        var free = Render<NumericInput<int>>(p => p.Add(x => x.Value, 7).Add(x => x.ShowRange, true));
        var box = free.Find("input");
        Assert.Equal((null, null, null), (box.GetAttribute("min"), box.GetAttribute("max"), box.GetAttribute("step")));
        Assert.DoesNotContain("Range", free.Markup);

        box = Render<NumericInput<int>>(p => p.Add(x => x.Min, 0).Add(x => x.Step, 5)).Find("input");
        Assert.Equal(("0", null, "5"), (box.GetAttribute("min"), box.GetAttribute("max"), box.GetAttribute("step")));
    }
}
