/*
 * Component tests for the library's inputs. Most bind Value through bUnit's Bind, fire DOM events,
 * and then check the bound variable, the OnChange value and the rendered attributes. UnderItalian
 * swaps the cultures for the tests that check numbers are written and read in invariant form
 * whatever the current culture is. Other tests cover uncontrolled use through DefaultValue or
 * Value alone, an empty Text that must not hide the bound value, and the clear and null paths of
 * the search and numeric inputs.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components.Web;
using RalvoVio.UI.Components.Checkbox;
using RalvoVio.UI.Components.ColorPicker;
using RalvoVio.UI.Components.Input;
using RalvoVio.UI.Components.Slider;
using RalvoVio.UI.Components.Textarea;
using RalvoVio.UI.Components.ToggleButton;
using RalvoVio.UI.Enums;

namespace RalvoVio.UI.Tests;

/// <summary>
/// Inputs (J10-J18): typing sets the bound value and raises OnChange, plus the faults each input had.
/// </summary>
public class InputTests : LibraryTestContext
{
    /// <summary>Runs the action under it-IT and restores the cultures after it.</summary>
    private static void UnderItalian(Action action)
    {
        // Both cultures are saved because the next line replaces both.
        var (culture, uiCulture) = (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture);
        // The chained assignment gives both cultures the same it-IT instance.
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("it-IT");
        // The finally block restores the saved cultures even when an assertion inside the action
        // throws, so later tests keep the original cultures.
        try { action(); }
        finally { (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture) = (culture, uiCulture); }
    }

    [Fact]
    public void TextInput_typing_sets_bound_value_and_raises_events()
    {
        // bound starts as "", so the later assertion shows the typed text reached it through the
        // Bind setter.
        string? bound = "", changed = null;
        int focused = 0, blurred = 0;
        var cut = Render<TextInput>(p => p
            .Bind(x => x.Value, bound, v => bound = v, () => bound)
            .Add(x => x.OnChange, v => changed = v)
            .Add(x => x.OnFocus, _ => focused++)
            .Add(x => x.OnBlur, _ => blurred++));

        var input = cut.Find("input");
        input.Focus();
        input.Input("abc");
        // The element is looked up again after the input event has re-rendered the component.
        cut.Find("input").Blur();

        Assert.Equal("abc", bound);
        Assert.Equal("abc", changed);
        // Exactly one focus and one blur are expected, with no duplicates from the input event.
        Assert.Equal((1, 1), (focused, blurred));
    }

    [Fact]
    public void Uncontrolled_inputs_show_DefaultValue_or_Value_and_keep_what_is_typed()
    {
        var text = Render<TextInput>(p => p.Add(x => x.DefaultValue, "hello"));
        Assert.Equal("hello", text.Find("input").GetAttribute("value"));
        text.Find("input").Input("hey");
        Assert.Equal("hey", text.Find("input").GetAttribute("value"));

        // Only Value is given and no ValueChanged, yet the textarea must keep what is typed.
        var onlyValue = Render<Textarea>(p => p.Add(x => x.Value, "note"));
        onlyValue.Find("textarea").Input("notes");
        Assert.Equal("notes", onlyValue.Find("textarea").GetAttribute("value"));

        // A numeric default of 7 is written as the text "7".
        var number = Render<NumericInput<int>>(p => p.Add(x => x.DefaultValue, 7));
        Assert.Equal("7", number.Find("input").GetAttribute("value"));

        var color = Render<ColorPicker>(p => p.Add(x => x.DefaultValue, "#112233"));
        Assert.Equal("#112233", color.Find("input").GetAttribute("value"));

        var slider = Render<Slider>(p => p.Add(x => x.DefaultValue, 40));
        Assert.Equal("40", slider.Find("input").GetAttribute("value"));
        // Typing moves an uncontrolled slider from 40 to 60 in its value attribute.
        slider.Find("input").Input("60");
        Assert.Equal("60", slider.Find("input").GetAttribute("value"));

        var toggle = Render<ToggleButton>(p => p.Add(x => x.DefaultValue, true));
        // A default of true shows as aria-checked "true".
        Assert.Equal("true", toggle.Find("button").GetAttribute("aria-checked"));
    }

    [Fact]
    public void Checkbox_click_sets_bound_value_and_DefaultValue_alone_renders_checked()
    {
        bool bound = false, changed = false, focused = false;
        var cut = Render<Checkbox>(p => p
            .Bind(x => x.Value, bound, v => bound = v, () => bound)
            .Add(x => x.OnChange, v => changed = v)
            .Add(x => x.OnFocus, _ => focused = true));

        cut.Find("[role=checkbox]").Focus();
        // One click flips the bound value from false to true and reports true to OnChange.
        cut.Find("[role=checkbox]").Click();
        Assert.True(bound);
        Assert.True(changed);
        Assert.True(focused);

        var unbound = Render<Checkbox>(p => p.Add(x => x.DefaultValue, true));
        Assert.Equal("true", unbound.Find("[role=checkbox]").GetAttribute("aria-checked"));
        // Without a binding the checkbox keeps its own state, so a click turns true into false.
        unbound.Find("[role=checkbox]").Click();
        Assert.Equal("false", unbound.Find("[role=checkbox]").GetAttribute("aria-checked"));
    }

    [Fact]
    public void SearchTextInput_clear_button_gives_empty_string()
    {
        string? searched = null;
        var cut = Render<SearchTextInput>(p => p
            .Add(x => x.SearchText, "abc")
            .Add(x => x.SearchTextChanged, v => searched = v));

        // Typing forwards the whole new text through SearchTextChanged.
        cut.Find("input").Input("abcd");
        Assert.Equal("abcd", searched);

        // searched is "abcd" before the click, so the Equal check shows the clear button sends the
        // empty string and not null.
        cut.Find("button").Click();
        Assert.Equal("", searched);
    }

    [Fact]
    public void NumericInput_uses_invariant_text_under_it_IT_and_keeps_zero() => UnderItalian(() =>
    {
        double bound = 0, changed = 0;
        var cut = Render<NumericInput<double>>(p => p
            .Bind(x => x.Value, bound, v => bound = v, () => bound)
            .Add(x => x.OnChange, v => changed = v)
            .Add(x => x.Min, 0)
            .Add(x => x.Max, 2000)
            .Add(x => x.ShowRange, true)
            .Add(x => x.FormatString, "N2")
            .Add(x => x.Label, "Amount")
            .Add(x => x.LabelTextTransform, TextTransform.Uppercase));

        var input = cut.Find("input");
        // The min attribute is written as invariant text.
        Assert.Equal("0", input.GetAttribute("min"));
        // A bound zero is shown as "0", not as a blank box.
        Assert.Equal("0", input.GetAttribute("value"));
        // The range label uses the current culture with N2, so 0 gives "0,00" and 2000 gives
        // "2.000,00" under it-IT.
        Assert.Contains("Range: 0,00 - 2.000,00", cut.Markup);
        Assert.Contains("uppercase", cut.Find("label").ClassName);

        // "1.5" must parse as 1.5; under it-IT the dot would otherwise be taken as a group
        // separator.
        input.Input("1.5");
        Assert.Equal(1.5, bound);
        Assert.Equal(1.5, changed);
        // The value attribute keeps invariant text rather than the N2 display form.
        Assert.Equal("1.5", cut.Find("input").GetAttribute("value"));

        cut.Find("input").Input("1500");
        // "1500" stays as typed and is not rewritten to the formatted "1.500,00".
        Assert.Equal("1500", cut.Find("input").GetAttribute("value"));
    });

    [Fact]
    public void NumericInput_int_takes_a_negative_number_typed_over_it()
    {
        int bound = 7;
        var cut = Render<NumericInput<int>>(p => p.Bind(x => x.Value, bound, v => bound = v, () => bound));

        // The browser reports "" while the box holds just "-".
        cut.Find("input").Input("");
        // An empty string leaves a non-nullable int at its previous value of 7.
        Assert.Equal(7, bound);
        // The full text "-3" then parses and sets the bound value.
        cut.Find("input").Input("-3");
        Assert.Equal(-3, bound);
    }

    [Fact]
    public void NumericInput_nullable_int_clears_to_null()
    {
        int? bound = 3;
        var cut = Render<NumericInput<int?>>(p => p.Bind(x => x.Value, bound, v => bound = v, () => bound));
        Assert.Equal("3", cut.Find("input").GetAttribute("value"));

        cut.Find("input").Input("");
        // For int? an empty box sets the bound value to null and leaves the value attribute empty.
        Assert.Null(bound);
        Assert.Equal("", cut.Find("input").GetAttribute("value"));
    }

    [Fact]
    public void Textarea_typing_sets_bound_value_and_label_points_at_it()
    {
        string? bound = "", changed = null;
        int focused = 0, blurred = 0;
        var cut = Render<Textarea>(p => p
            .Bind(x => x.Value, bound, v => bound = v, () => bound)
            .Add(x => x.Label, "Notes")
            .Add(x => x.OnChange, v => changed = v)
            .Add(x => x.OnFocus, _ => focused++)
            .Add(x => x.OnBlur, _ => blurred++));

        var textarea = cut.Find("textarea");
        // The label's for attribute matches the textarea id, whatever id was generated.
        Assert.Equal(cut.Find("label").GetAttribute("for"), textarea.Id);
        textarea.Focus();
        textarea.Input("line");
        cut.Find("textarea").Blur();

        Assert.Equal("line", bound);
        Assert.Equal("line", changed);
        Assert.Equal((1, 1), (focused, blurred));
    }

    [Fact]
    public void Empty_Text_leaves_the_bound_value_shown_and_typed()
    {
        string? note = "note", name = "Ann", color = "#ff0000";
        // An empty Text must not replace the bound value in the textarea.
        var area = Render<Textarea>(p => p.Bind(x => x.Value, note, v => note = v, () => note).Add(x => x.Text, ""));
        Assert.Equal("note", area.Find("textarea").GetAttribute("value"));
        area.Find("textarea").Input("notes");
        Assert.Equal("notes", area.Find("textarea").GetAttribute("value"));

        var text = Render<TextInput>(p => p.Bind(x => x.Value, name, v => name = v, () => name).Add(x => x.Text, ""));
        Assert.Equal("Ann", text.Find("input").GetAttribute("value"));

        var picker = Render<ColorPicker>(p => p.Bind(x => x.Value, color, v => color = v, () => color).Add(x => x.Text, ""));
        // With an empty Text the swatch takes its colour from the bound value.
        Assert.Contains("background-color: #ff0000", picker.Markup);
    }

    [Fact]
    public void ToggleButton_unbound_shows_never_set_colour_then_toggles()
    {
        var cut = Render<ToggleButton>();
        // A picker with no value at all shows the neutral colour.
        Assert.Contains("bg-neutral-600", cut.Find("button").ClassName);

        bool bound = false, changed = false, focused = false;
        var bound_ = Render<ToggleButton>(p => p
            .Bind(x => x.Value, bound, v => bound = v, () => bound)
            .Add(x => x.OnChange, v => changed = v)
            .Add(x => x.OnFocus, _ => focused = true));
        bound_.Find("button").Focus();
        // The click flips false to true, and the button then shows the success colour.
        bound_.Find("button").Click();

        Assert.True(bound);
        Assert.True(changed);
        Assert.True(focused);
        Assert.Contains("bg-success-600", bound_.Find("button").ClassName);
    }

    [Fact]
    public void Slider_writes_and_reads_invariant_numbers_under_it_IT() => UnderItalian(() =>
    {
        double bound = 0, changed = 0;
        bool blurred = false;
        var cut = Render<Slider>(p => p
            .Bind(x => x.Value, bound, v => bound = v, () => bound)
            .Add(x => x.Step, 0.5)
            .Add(x => x.OnChange, v => changed = v)
            .Add(x => x.OnBlur, _ => blurred = true));

        // The step is written with a dot even under it-IT.
        Assert.Equal("0.5", cut.Find("input").GetAttribute("step"));
        // "12.5" is read in invariant form, so it gives 12.5 and not 125.
        cut.Find("input").Input("12.5");
        cut.Find("input").Blur();

        Assert.Equal(12.5, bound);
        Assert.Equal(12.5, changed);
        Assert.True(blurred);
        Assert.Equal("12.5", cut.Find("input").GetAttribute("value"));
        // The fill style also carries the invariant decimal, as 12.5%.
        Assert.Contains("width: 12.5%", cut.Markup);
    });

    [Fact]
    public void Slider_with_Text_renders_that_value()
    {
        // Text alone sets both the value attribute and the thumb position, left: 30%.
        var cut = Render<Slider>(p => p.Add(x => x.Text, 30));
        Assert.Equal("30", cut.Find("input").GetAttribute("value"));
        Assert.Contains("left: 30%", cut.Markup);
    }

    [Fact]
    public void ColorPicker_typing_and_native_input_set_value_and_panel_stays_open()
    {
        string? bound = null, changed = null;
        int focused = 0, blurred = 0;
        var cut = Render<ColorPicker>(p => p
            .Bind(x => x.Value, bound, v => bound = v, () => bound)
            .Add(x => x.OnChange, v => changed = v)
            .Add(x => x.OnFocus, _ => focused++)
            .Add(x => x.OnBlur, _ => blurred++));

        cut.Find("input").Focus();
        // Text typed without a hash is stored with one, so "ff0000" becomes "#ff0000".
        cut.Find("input").Input("ff0000");
        Assert.Equal("#ff0000", bound);
        Assert.Equal("#ff0000", changed);

        // The native color input sets the bound value directly, and the panel is still open
        // afterwards.
        cut.Find("input[type=color]").Input("#00ff00");
        Assert.Equal("#00ff00", bound);
        Assert.NotEmpty(cut.FindAll("input[type=color]"));
        // A press in the panel must not take the focus from the text box, whose blur closes it.
        Assert.Contains("blazor:onmousedown:preventDefault", cut.Markup);

        cut.Find("input").Blur();
        // The native input changes add no focus or blur events: one of each in total.
        Assert.Equal((1, 1), (focused, blurred));
    }

    [Fact]
    public void ColorPicker_swatch_shows_Text()
    {
        var cut = Render<ColorPicker>(p => p.Add(x => x.Text, "#123456"));
        // The swatch is drawn from Text even when no Value is bound.
        Assert.Contains("background-color: #123456", cut.Markup);
    }
}
