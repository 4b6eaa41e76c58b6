/*
 * Tests Tooltip and Button against a stubbed tooltip JS module, checking the rendered tooltip
 * text, the position sent to initTooltip and the dispose call when components are disposed. The
 * constructor sets up the module import, makes initTooltip return an object reference, and stubs
 * that reference's dispose, so each test can verify both calls. Two Button tests check styling
 * classes, child content and that clicks are swallowed while loading or disabled.
 */
using Microsoft.AspNetCore.Components.Web;
using RalvoVio.UI.Components.Button;
using RalvoVio.UI.Components.Tooltip;
using RalvoVio.UI.Enums;

namespace RalvoVio.UI.Tests;

public class TooltipButtonTests : LibraryTestContext
{
    private readonly BunitJSModuleInterop _module;
    private readonly BunitJSModuleInterop _instance;

    public TooltipButtonTests()
    {
        // The path must match the one the components import, or the stub would not answer their
        // import call.
        _module = JSInterop.SetupModule("./_content/RalvoVio.UI/tooltip.js");
        // initTooltip returns a JS object reference, set up as a module so that its own dispose
        // method can be stubbed and verified.
        _instance = _module.SetupModule("initTooltip", _ => true);
        _instance.SetupVoid("dispose").SetVoidResult();
    }

    [Fact]
    public async Task Tooltip_initialises_the_script_with_its_position_and_disposes_it()
    {
        var cut = Render<Tooltip>(p => p
            .Add(x => x.Text, "Save the file")
            .Add(x => x.Position, TooltipPosition.Top)
            .AddChildContent("<span>target</span>"));

        Assert.Equal("Save the file", cut.Find("[role=tooltip]").TextContent);
        var init = _module.VerifyInvoke("initTooltip");
        // The position goes to the script as a lowercase string in the third argument.
        Assert.Equal("top", init.Arguments[2]);

        // Disposing the rendered components should make the Tooltip call dispose on the object
        // that initTooltip returned.
        await DisposeComponentsAsync();
        _instance.VerifyInvoke("dispose");
    }

    [Theory]
    [InlineData(" ", false)]
    [InlineData("Hint", true)]
    public void Tooltip_without_a_span_never_calls_the_script(string text, bool disabled)
    {
        // Whitespace-only text or Disabled leaves out the tooltip span, and without it initTooltip
        // is never called.
        var cut = Render<Tooltip>(p => p
            .Add(x => x.Text, text)
            .Add(x => x.Disabled, disabled)
            .AddChildContent("<span>target</span>"));

        Assert.Empty(cut.FindAll("[role=tooltip]"));
        _module.VerifyNotInvoke("initTooltip");
    }

    [Fact]
    public async Task Button_tooltip_initialises_the_script_with_its_position_and_disposes_it()
    {
        var cut = Render<Button>(p => p
            .Add(x => x.Text, "Delete")
            .Add(x => x.Tooltip, "Removes the row")
            .Add(x => x.TooltipPosition, TooltipPosition.Left));

        Assert.Equal("Removes the row", cut.Find("[role=tooltip]").TextContent);
        Assert.Equal("left", _module.VerifyInvoke("initTooltip").Arguments[2]);

        await DisposeComponentsAsync();
        _instance.VerifyInvoke("dispose");
    }

    [Fact]
    public void Button_renders_its_style_and_raises_OnClick()
    {
        var clicks = 0;
        var cut = Render<Button>(p => p
            .Add(x => x.Text, "Save")
            .Add(x => x.Variant, Variant.Outline)
            .Add(x => x.Color, Color.Primary)
            .Add(x => x.Size, Size.Lg)
            .Add(x => x.IconStartName, IconName.Check)
            .Add(x => x.OnClick, (MouseEventArgs _) => clicks++));

        var button = cut.Find("button");
        // Outline with Primary yields the text and border colour classes; Lg yields the h-12
        // height.
        Assert.Contains("text-primary-600 border-primary-600", button.ClassName);
        Assert.Contains("h-12", button.ClassName);
        Assert.Equal("Save", button.QuerySelector("span:last-child")!.TextContent);
        // The start icon and the text span make two children, with the text in the last span.
        Assert.Equal(2, button.Children.Length);

        button.Click();
        Assert.Equal(1, clicks);
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void Button_swallows_clicks_while_loading_or_disabled(bool loading, bool disabled)
    {
        var clicks = 0;
        var cut = Render<Button>(p => p
            .Add(x => x.Text, "Save")
            .Add(x => x.Loading, loading)
            .Add(x => x.Disabled, disabled)
            .Add(x => x.OnClick, (MouseEventArgs _) => clicks++));

        var button = cut.Find("button");
        Assert.True(button.HasAttribute("disabled"));
        // Loading and Disabled both set the disabled attribute, but only Loading adds the spinning
        // svg.
        Assert.Equal(loading, button.QuerySelector("svg.animate-spin") != null);
        button.Click();
        // The click does not reach OnClick while the button is disabled.
        Assert.Equal(0, clicks);
    }
}
