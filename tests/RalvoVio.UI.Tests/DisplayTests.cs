/*
 * Renders the library's display and layout components and inspects their markup. It covers
 * accordion and tab selection across clicks and parent re-renders, the icon class mapping,
 * progress widths under a comma-decimal culture, heading level clamping, card sections, loader
 * visibility, and the class strings built by Flex, Grid, FlexItem and CssBuilder. The two
 * RenderFragment helpers build child components directly with a RenderTreeBuilder. This lets a
 * test re-render the parent with fresh children, as a page re-rendering would, and check that the
 * component's own state survives.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Accordion;
using RalvoVio.UI.Components.Card;
using RalvoVio.UI.Components.Heading;
using RalvoVio.UI.Components.Icon;
using RalvoVio.UI.Components.Layout;
using RalvoVio.UI.Components.Loader;
using RalvoVio.UI.Components.ProgressBar;
using RalvoVio.UI.Components.TabControl;
using RalvoVio.UI.Enums;
using RalvoVio.UI.Helpers;

namespace RalvoVio.UI.Tests;

public class DisplayTests : LibraryTestContext
{
    /// <summary>
    /// Sequence numbers are fixed literals, and only the second item's IsOpenInitially varies, so
    /// each call yields the same tree shape.
    /// </summary>
    private static RenderFragment Items(bool secondOpenInitially) => b =>
    {
        b.OpenComponent<AccordionItem>(0);
        b.AddAttribute(1, "Title", "First");
        b.AddAttribute(2, "Content", (RenderFragment)(c => c.AddContent(0, "Body one")));
        b.CloseComponent();
        b.OpenComponent<AccordionItem>(3);
        b.AddAttribute(4, "Title", "Second");
        b.AddAttribute(5, "IsOpenInitially", secondOpenInitially);
        b.AddAttribute(6, "Content", (RenderFragment)(c => c.AddContent(0, "Body two")));
        b.CloseComponent();
    };

    [Fact]
    public void Accordion_OpensIsOpenInitially_AndKeepsClickedItemOpenAcrossParentRender()
    {
        var toggled = new List<string>();
        var cut = Render<Accordion>(p => p
            .Add(a => a.ChildContent, Items(true))
            .Add(a => a.OnItemToggled, (string id) => toggled.Add(id)));

        // IsOpenInitially on the second item opens it at first render, while the first item stays
        // closed.
        Assert.Contains("Body two", cut.Markup);
        Assert.DoesNotContain("Body one", cut.Markup);

        // Clicking the first header opens it, closes the second in single mode and raises
        // OnItemToggled with the item's id.
        cut.FindAll("button")[0].Click();
        Assert.Contains("Body one", cut.Markup);
        Assert.DoesNotContain("Body two", cut.Markup); // single mode closes the other
        Assert.NotEmpty(toggled);

        // The page re-renders (as when it handles OnItemToggled): the clicked item stays open.
        cut.Render(p => p.Add(a => a.ChildContent, Items(true)));
        // The fresh children again mark the second item as open initially, yet the clicked first
        // item is expected to stay open and report aria-expanded true.
        Assert.Contains("Body one", cut.Markup);
        Assert.Equal("true", cut.FindAll("button")[0].GetAttribute("aria-expanded"));
    }

    [Fact]
    public void Accordion_FollowsBoundSelectedIndexWhenItChanges()
    {
        var cut = Render<Accordion>(p => p
            .Add(a => a.ChildContent, Items(false))
            .Add(a => a.SelectedIndex, 1));
        Assert.Contains("Body two", cut.Markup);

        // Each new SelectedIndex is followed: 1 opens the second item, 0 opens the first, and null
        // leaves the first closed.
        cut.Render(p => p.Add(a => a.SelectedIndex, 0));
        Assert.Contains("Body one", cut.Markup);
        Assert.DoesNotContain("Body two", cut.Markup);

        cut.Render(p => p.Add(a => a.SelectedIndex, (int?)null));
        Assert.DoesNotContain("Body one", cut.Markup);
    }

    /// <summary>
    /// This follows the same pattern as Items, with the first tab's label as the only variable so
    /// that a re-render can rename it.
    /// </summary>
    private static RenderFragment Tabs(string firstLabel) => b =>
    {
        b.OpenComponent<TabItem>(0);
        b.AddAttribute(1, "Label", firstLabel);
        b.AddAttribute(2, "ChildContent", (RenderFragment)(c => c.AddContent(0, "Panel A")));
        b.CloseComponent();
        b.OpenComponent<TabItem>(3);
        b.AddAttribute(4, "Label", "Beta");
        b.AddAttribute(5, "ChildContent", (RenderFragment)(c => c.AddContent(0, "Panel B")));
        b.CloseComponent();
    };

    [Fact]
    public void TabControl_SwitchesPanelOnClick_RaisesActiveIndexChanged_AndKeepsItOnParentRender()
    {
        int? changed = null, tabChange = null;
        // ActiveIndex is passed as a literal 0 and is not updated from ActiveIndexChanged, as a
        // parent that ignores the event would do.
        var cut = Render<TabControl>(p => p
            .Add(t => t.ChildContent, Tabs("Alpha"))
            .Add(t => t.ActiveIndex, 0)
            .Add(t => t.ActiveIndexChanged, (int i) => changed = i)
            .Add(t => t.OnTabChange, (int i) => tabChange = i));

        Assert.Equal(2, cut.FindAll("[role=tab]").Count);
        Assert.Contains("Panel A", cut.Find("[role=tabpanel]").TextContent);

        cut.FindAll("[role=tab]")[1].Click();
        // Clicking the second tab raises both ActiveIndexChanged and OnTabChange with 1.
        Assert.Equal(1, changed);
        Assert.Equal(1, tabChange);
        Assert.Contains("Panel B", cut.Find("[role=tabpanel]").TextContent);
        Assert.Equal("true", cut.FindAll("[role=tab]")[1].GetAttribute("aria-selected"));

        // The parent re-renders with its literal ActiveIndex and a renamed first tab.
        cut.Render(p => p.Add(t => t.ChildContent, Tabs("Renamed")).Add(t => t.ActiveIndex, 0));
        // Re-sending the same literal 0 is not treated as a change, so Panel B stays active while
        // the new label still shows.
        Assert.Contains("Panel B", cut.Find("[role=tabpanel]").TextContent);
        Assert.Equal("Renamed", cut.FindAll("[role=tab]")[0].TextContent.Trim());

        // A new value of the parameter is followed.
        cut.Render(p => p.Add(t => t.ActiveIndex, 1));
        // Going from 0 to 1 and back to 0 makes 0 a new value again, so the control follows it
        // back to Panel A.
        cut.Render(p => p.Add(t => t.ActiveIndex, 0));
        Assert.Contains("Panel A", cut.Find("[role=tabpanel]").TextContent);
    }

    [Fact]
    public void IconHelper_MapsEveryIconNameToATablerClass()
    {
        foreach (var name in Enum.GetValues<IconName>())
        {
            // Every IconName value must exist in the helper and map to a class of "ti-" followed
            // by lowercase letters, digits and hyphens.
            Assert.True(IconHelper.IconExists(name), name.ToString());
            Assert.Matches("^ti-[a-z0-9-]+$", IconHelper.GetIconClass(name));
        }

        // These names are pinned to exact classes, each of which differs from a plain kebab-case
        // form of its enum name.
        var corrected = new Dictionary<IconName, string>
        {
            [IconName.Save] = "ti-device-floppy",
            [IconName.MoreVertical] = "ti-dots-vertical",
            [IconName.MoreHorizontal] = "ti-dots",
            [IconName.CheckCircle] = "ti-circle-check",
            [IconName.XCircle] = "ti-circle-x",
            [IconName.Rows] = "ti-layout-rows",
        };
        foreach (var (name, cls) in corrected)
            Assert.Equal(cls, IconHelper.GetIconClass(name));

        var icon = Render<Icon>(p => p.Add(i => i.Name, IconName.CheckCircle).Add(i => i.Class, "extra"));
        // The expected order is the base icon classes, then the mapped class, then the default
        // size and colour classes, then Class last.
        Assert.Equal("icon ti ti-circle-check icon-md text-current extra", icon.Find("i").GetAttribute("class"));
    }

    [Fact]
    public void ProgressBar_ShowsPercentage_WithInvariantWidthUnderItalianCulture()
    {
        var saved = CultureInfo.CurrentCulture;
        // it-IT writes decimals with a comma, which must not reach the CSS width; the finally
        // block restores the culture for other tests.
        CultureInfo.CurrentCulture = new CultureInfo("it-IT");
        try
        {
            var cut = Render<ProgressBar>(p => p.Add(b => b.Value, 50).Add(b => b.Max, 200).Add(b => b.ShowLabel, true));
            // 50 of a Max of 200 gives 25, shown in the label and used as the width.
            Assert.Contains("25%", cut.Markup);
            Assert.Equal("width: 25%", cut.Find("[style]").GetAttribute("style"));

            cut.Render(p => p.Add(b => b.Value, 0.5).Add(b => b.Max, 1.5)
                .Add(b => b.Width, "w-1/2").Add(b => b.Class, "mine"));
            var style = cut.Find("[style]").GetAttribute("style");
            // 0.5 divided by 1.5 is 0.333…, so the width starts with 33.33 and keeps a dot rather
            // than a comma.
            Assert.StartsWith("width: 33.33", style);
            Assert.DoesNotContain(",", style);
            var root = cut.Find("[role=progressbar]");
            Assert.Equal("0.5", root.GetAttribute("aria-valuenow"));
            Assert.Equal("1.5", root.GetAttribute("aria-valuemax"));
            // The aria values use the invariant dot as well, and Width followed by Class makes up
            // the whole root class.
            Assert.Equal("w-1/2 mine", root.GetAttribute("class"));
        }
        finally
        {
            CultureInfo.CurrentCulture = saved;
        }
    }

    [Fact]
    public void Heading_ClampsLevelToH6_AndRendersIdAndAria()
    {
        // Level 9 is above h6, so the test expects an h6 element that still carries the id, the
        // aria-label and the content.
        var cut = Render<Heading>(p => p
            .Add(h => h.Level, 9)
            .Add(h => h.Id, "title")
            .Add(h => h.AriaLabel, "Page title")
            .AddChildContent("Hello"));

        var h6 = cut.Find("h6");
        Assert.Equal("title", h6.GetAttribute("id"));
        Assert.Equal("Page title", h6.GetAttribute("aria-label"));
        Assert.Equal("Hello", h6.TextContent);
    }

    [Fact]
    public void Card_RendersHeaderBodyAndFooter_WithValidClasses()
    {
        var cut = Render<Card>(p => p
            .Add(c => c.Header, (RenderFragment)(b => b.AddContent(0, "Head")))
            .Add(c => c.Body, (RenderFragment)(b => b.AddContent(0, "Main")))
            .Add(c => c.Footer, (RenderFragment)(b => b.AddContent(0, "Foot")))
            .Add(c => c.Shadow, Shadow.Xxl));

        var card = cut.Find("div");
        var sections = card.Children;
        // The card's direct children are header, body and footer in that order.
        Assert.Equal(new[] { "Head", "Main", "Foot" }, sections.Select(s => s.TextContent));
        Assert.Contains("border-b", sections[0].ClassList);
        Assert.Contains("border-t", sections[2].ClassList);
        // The footer has a top border but not the header's bottom border or semibold text.
        Assert.DoesNotContain("border-b", sections[2].ClassList);
        Assert.DoesNotContain("font-semibold", sections[2].ClassList);
        // Shadow.Xxl maps to shadow-2xl, and hover:scale-105 is expected on the card with only
        // these parameters set.
        Assert.Contains("shadow-2xl", card.ClassList);
        Assert.Contains("hover:scale-105", card.ClassList);
    }

    [Fact]
    public void Loader_ShownIsALabelledStatusDrawingItsVariant_HiddenRendersNothing()
    {
        var cut = Render<Loader>(p => p.Add(l => l.Type, LoaderType.Dots).Add(l => l.Text, "Loading"));
        var status = cut.Find("[role=status]");
        Assert.Equal("Loading", status.GetAttribute("aria-label"));
        // The Dots variant draws three bouncing elements, and Text serves both as the aria-label
        // and as the visible span.
        Assert.Equal(3, status.QuerySelectorAll(".animate-bounce").Length);
        Assert.Equal("Loading", status.QuerySelector("span")!.TextContent);

        // Setting Show to false renders no markup at all, not a hidden element.
        cut.Render(p => p.Add(l => l.Show, false));
        Assert.Equal("", cut.Markup.Trim());
    }

    [Fact]
    public void Layout_FlexGridAndFlexItem_BuildTheirClassesAndAttributes()
    {
        var flex = Render<Flex>(p => p
            .Add(f => f.Direction, Orientation.Vertical)
            .Add(f => f.Items, RalvoVio.UI.Enums.Items.Center)
            .Add(f => f.Justify, Justify.Between)
            .Add(f => f.Gap, Size.Lg)
            .Add(f => f.Wrap, true)
            .Add(f => f.Class, "mine"));
        // The expected order is base, direction, items, justify, gap (Size.Lg gives gap-6), wrap,
        // p-0, then Class.
        Assert.Equal("flex flex-col items-center justify-between gap-6 flex-wrap p-0 mine",
            flex.Find("div").GetAttribute("class"));

        var grid = Render<Grid>(p => p
            .Add(g => g.ColumnCount, 3)
            .Add(g => g.RowGap, Size.Sm)
            .Add(g => g.Id, "g"));
        var gridDiv = grid.Find("div");
        // The unset alignment parameters yield items-stretch and justify-items-start, and RowGap
        // Size.Sm adds only gap-y-2.
        Assert.Equal("grid items-stretch justify-items-start grid-cols-3 gap-y-2", gridDiv.GetAttribute("class"));
        Assert.Equal("g", gridDiv.GetAttribute("id"));

        var item = Render<FlexItem>(p => p
            .Add(f => f.Mode, FlexItemMode.Grow)
            .Add(f => f.Class, "extra")
            .Add(f => f.Id, "fi")
            .AddUnmatched("data-x", "1")
            .AddChildContent("x"));
        var itemDiv = item.Find("div");
        Assert.Equal("flex-grow extra", itemDiv.GetAttribute("class"));
        Assert.Equal("fi", itemDiv.GetAttribute("id"));
        Assert.Equal("1", itemDiv.GetAttribute("data-x"));

        var body = Render<Body>(p => p.AddChildContent("page"));
        Assert.Equal("page", body.Find("body").TextContent);
    }

    [Fact]
    public void CssBuilder_DropsEmptyAndDuplicateClasses()
    {
        // Starting from "a", the builder drops the empty, whitespace-only and null entries and
        // trims " b " to b. It skips the repeated a and the later b, drops c for its false
        // condition and adds d, giving "a b d".
        var css = new CssBuilder("a")
            .AddClass("")
            .AddClass("   ")
            .AddClass((string?)null)
            .AddClass(" b ")
            .AddClass("a")
            .AddClass("c", false)
            .AddClass("d", () => true)
            .AddClass(() => "b")
            .Build();
        Assert.Equal("a b d", css);
    }
}
