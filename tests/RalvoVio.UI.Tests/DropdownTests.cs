/*
 * Exercises the generic Dropdown and DropdownValue components against a mocked dropdown.js module.
 * It covers selecting by mouse-down, action menus with headers, dividers and disabled entries,
 * search filtering, placement, and closing through the click-outside callback. The constructor
 * makes addClickOutsideListener return the handle L1, and the tests expect that handle back in
 * removeClickOutsideListener whenever they check the menu's close. Menu rows are found through
 * their text span.
 */
using Microsoft.JSInterop;
using RalvoVio.UI.Components.Dropdown;
using RalvoVio.UI.Enums;

namespace RalvoVio.UI.Tests;

public class DropdownTests : LibraryTestContext
{
    private const string ModulePath = "./_content/RalvoVio.UI/dropdown.js";
    /// <summary>
    /// The attribute selector compares the whole class value, so it matches only spans whose class
    /// is exactly flex-1.
    /// </summary>
    private const string ItemSel = "span[class='flex-1']";
    private readonly BunitJSModuleInterop _module;
    private static readonly List<string> Fruits = ["Apple", "Banana", "Cherry"];

    public record MenuItem(string Text, bool Divider = false, bool Header = false, bool Off = false);
    public record Person(int Id, string Name);

    public DropdownTests()
    {
        _module = JSInterop.SetupModule(ModulePath);
        // The setup matches any arguments and returns L1, so the remove calls can be checked
        // against that value.
        _module.Setup<string>("addClickOutsideListener", _ => true).SetResult("L1");
    }

    /// <summary>
    /// Returns the parent of the span with exactly this text, which is the row the tests press;
    /// Single fails if the text is missing or appears twice.
    /// </summary>
    private static AngleSharp.Dom.IElement Item<T>(IRenderedComponent<T> cut, string text) where T : Microsoft.AspNetCore.Components.IComponent =>
        cut.FindAll(ItemSel).Single(s => s.TextContent == text).ParentElement!;

    /// <summary>
    /// Items is set before the per-test parameters that extra adds.
    /// </summary>
    private IRenderedComponent<Dropdown<string>> RenderFruits(Action<ComponentParameterCollectionBuilder<Dropdown<string>>> extra)
        => Render<Dropdown<string>>(p => { p.Add(x => x.Items, Fruits); extra(p); });

    [Fact]
    public void Select_binds_item_shows_it_and_labels_the_trigger()
    {
        string? value = null;
        // The ValueChanged lambda writes the captured value, so the test reads the selection after
        // the event.
        var cut = RenderFruits(p => p
            .Add(x => x.Value, value)
            .Add(x => x.ValueChanged, v => value = v)
            .Add(x => x.Placeholder, "Pick a fruit")
            .Add(x => x.Label, "Fruit")
            .Add(x => x.LabelFontWeight, FontWeight.Bold)
            .Add(x => x.LabelTextTransform, TextTransform.Uppercase));

        var trigger = cut.Find("button");
        Assert.Contains("Pick a fruit", trigger.TextContent);
        Assert.Equal("false", trigger.GetAttribute("aria-expanded"));
        var label = cut.Find("label");
        // The label's for attribute points at the trigger button's id.
        Assert.Equal(trigger.Id, label.GetAttribute("for"));
        Assert.Contains("font-bold", label.ClassName);
        Assert.Contains("uppercase", label.ClassName);

        trigger.Click();
        Assert.Equal("true", cut.Find("button").GetAttribute("aria-expanded"));
        // Mouse-down on a row is expected to bind the value, show it in the trigger and close the
        // list.
        Item(cut, "Banana").MouseDown();

        Assert.Equal("Banana", value);
        Assert.Contains("Banana", cut.Find("button").TextContent);
        Assert.Empty(cut.FindAll(ItemSel));
    }

    [Fact]
    public void Action_menu_raises_OnItemClick_closes_and_removes_its_listener()
    {
        // The menu holds a header, a plain item, a divider with empty text and a disabled item.
        var items = new List<MenuItem> { new("Actions", Header: true), new("Edit"), new("", Divider: true), new("Delete", Off: true) };
        MenuItem? clicked = null;
        var closed = 0;
        var cut = Render<Dropdown<MenuItem>>(p => p
            .Add(x => x.Items, items)
            .Add(x => x.TextSelector, i => i.Text)
            .Add(x => x.IsHeaderSelector, i => i.Header)
            .Add(x => x.IsDividerSelector, i => i.Divider)
            .Add(x => x.DisabledSelector, i => i.Off)
            .Add(x => x.OnItemClick, i => clicked = i)
            .Add(x => x.OnClose, () => closed++));

        cut.Find("button").Click();
        Assert.Contains(cut.FindAll("div"), d => d.TextContent == "Actions" && d.ClassName!.Contains("uppercase"));
        // The divider is matched by its full class string.
        Assert.Contains(cut.FindAll("div"), d => d.ClassName == "my-1 border-t border-neutral-200 dark:border-neutral-700");

        // Pressing the disabled item raises nothing and leaves the menu open.
        Item(cut, "Delete").MouseDown();
        Assert.Null(clicked);
        Assert.NotEmpty(cut.FindAll(ItemSel));

        Item(cut, "Edit").MouseDown();
        Assert.Equal("Edit", clicked!.Text);
        Assert.Equal(1, closed);
        Assert.Empty(cut.FindAll(ItemSel));
        // Closing passes the handle L1 from the add call back to the remove call.
        Assert.Equal("L1", _module.VerifyInvoke("removeClickOutsideListener").Arguments[0]);
    }

    [Fact]
    public void Search_filters_items_and_shows_empty_text()
    {
        var cut = RenderFruits(p => p.Add(x => x.Searchable, true));
        cut.Find("button").Click();
        // Opening a searchable menu calls focusElement, possibly after Click returns, hence the
        // wait.
        cut.WaitForAssertion(() => _module.VerifyInvoke("focusElement"), TimeSpan.FromSeconds(5));

        // Of Apple, Banana and Cherry, only Banana contains "an".
        cut.Find("input").Input("an");
        // The open sequence may still be finishing its last render after the focus call.
        cut.WaitForAssertion(() => Assert.Equal(["Banana"], cut.FindAll(ItemSel).Select(s => s.TextContent)), TimeSpan.FromSeconds(5));

        cut.Find("input").Input("zz");
        Assert.Empty(cut.FindAll(ItemSel));
        // "zz" matches nothing, so the empty-results text is shown instead of rows.
        Assert.Contains("Nessun risultato trovato", cut.Markup);
    }

    [Fact]
    public void Placement_TopEnd_opens_above_and_right_aligned()
    {
        var cut = RenderFruits(p => p.Add(x => x.Placement, DropdownPlacement.TopEnd));
        cut.Find("button").Click();

        var menu = Item(cut, "Apple").ParentElement!;
        // The menu is the row's parent; its classes place it above the trigger, right-aligned, and
        // the placement name is sent to JS as the second argument.
        Assert.Contains("bottom-full right-0 mb-1", menu.ClassName);
        Assert.Equal("TopEnd", _module.VerifyInvoke("calculateDropdownPosition").Arguments[1]);
    }

    [Fact]
    public async Task Click_outside_through_the_js_callback_closes_the_menu()
    {
        var closed = 0;
        var cut = RenderFruits(p => p.Add(x => x.OnClose, () => closed++));
        cut.Find("button").Click();

        var add = _module.VerifyInvoke("addClickOutsideListener");
        Assert.Equal("OnClickOutside", add.Arguments[2]);
        // The add call carries the component's DotNetObjectReference and the method name; calling
        // OnClickOutside on the renderer plays the part of the JS callback.
        var reference = (DotNetObjectReference<Dropdown<string>>)add.Arguments[1]!;
        await cut.InvokeAsync(() => reference.Value.OnClickOutside());

        Assert.Empty(cut.FindAll(ItemSel));
        Assert.Equal(1, closed);
        Assert.Equal("L1", _module.VerifyInvoke("removeClickOutsideListener").Arguments[0]);
    }

    [Fact]
    public void DropdownValue_binds_the_key_and_shows_its_label()
    {
        var people = new List<Person> { new(1, "Anna"), new(2, "Bruno") };
        var value = 0;
        // The bound value is the int key taken by ValueSelector, while TextSelector gives the
        // shown name.
        var cut = Render<DropdownValue<Person, int>>(p => p
            .Add(x => x.Items, people)
            .Add(x => x.ValueSelector, x => x.Id)
            .Add(x => x.TextSelector, x => x.Name)
            .Add(x => x.Value, value)
            .Add(x => x.ValueChanged, v => value = v)
            .Add(x => x.ValueExpression, () => value)
            .Add(x => x.Label, "Owner")
            .Add(x => x.LabelFontWeight, FontWeight.Bold));

        var label = cut.Find("label");
        Assert.Contains("Owner", label.TextContent);
        Assert.Contains("font-bold", label.ClassName);
        Assert.Equal(cut.Find("button").Id, label.GetAttribute("for"));

        cut.Find("button").Click();
        Item(cut, "Bruno").MouseDown();

        // Picking Bruno binds his key, 2.
        Assert.Equal(2, value);
        // The parent feeds the new value back, as a two-way binding would, before the trigger's
        // text is checked.
        cut.Render(p => p.Add(x => x.Value, value));
        Assert.Contains("Bruno", cut.Find("button").TextContent);
        Assert.Equal("false", cut.Find("button").GetAttribute("aria-expanded"));
    }
}
