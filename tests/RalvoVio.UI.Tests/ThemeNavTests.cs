/*
 * Tests theme switching through the eval calls that bUnit's JSInterop records: clicking the
 * toggle, saving the theme through ThemeProvider, reading a request cookie, and persisting the
 * theme across the render boundary. Evaluated scans those recorded calls for script text, so
 * checks depend on script fragments rather than on exact scripts. The navigation tests share one
 * SidebarStateService between Navbar and Sidebar, so a click on one shows in the state that the
 * other reads.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using RalvoVio.UI.Components.Navbar;
using RalvoVio.UI.Components.Sidebar;
using RalvoVio.UI.Components.Theme;
using RalvoVio.UI.Services;

namespace RalvoVio.UI.Tests;

public class ThemeNavTests : LibraryTestContext
{
    private const string AddDark = "document.documentElement.classList.add('dark')";

    /// <summary>
    /// Matches a substring of the first argument of any recorded eval call, so a longer script that
    /// contains the fragment also counts.
    /// </summary>
    private bool Evaluated(string fragment) => JSInterop.Invocations.Any(i =>
        i.Identifier == "eval" && i.Arguments.Count > 0 && i.Arguments[0] is string s && s.Contains(fragment));

    // J5: the toggle flips the theme, sets the class on <html> and writes the cookie.
    [Fact]
    public void ThemeToggle_Click_FlipsTheme_SetsTheClass_AndWritesTheCookie()
    {
        var cut = Render<ThemeToggle>();
        var theme = Services.GetRequiredService<ThemeService>();
        Assert.False(theme.IsDarkMode);

        cut.Find("button").Click();

        Assert.True(theme.IsDarkMode);
        Assert.True(Evaluated(AddDark));
        // Only the start of the cookie assignment up to the semicolon is matched, so the cookie
        // attributes after it don't matter.
        Assert.True(Evaluated("document.cookie = \"RalvoVioTheme=dark;"));
        // The aria-label now names the opposite action, since the page is dark.
        Assert.Equal("Passa a modalità chiara", cut.Find("button").GetAttribute("aria-label"));
    }

    [Fact]
    public void ThemeProvider_SavesATheme_SetThroughTheService()
    {
        Render<ThemeProvider>(p => p.Add(c => c.ChildContent, (RenderFragment)(b => b.AddContent(0, "app"))));

        // The theme is changed through the service rather than by a click, and ThemeProvider still
        // writes the cookie.
        Services.GetRequiredService<ThemeService>().SetTheme(true);

        Assert.True(Evaluated("RalvoVioTheme=dark"));
    }

    [Fact]
    public void ThemeService_ReadsTheCookieOfTheServerRender_AndPutsTheClassOnHtml()
    {
        // Simulates a server-side request that carries the dark cookie, which ThemeService reads
        // through IHttpContextAccessor.
        var http = new DefaultHttpContext();
        http.Request.Headers.Cookie = "RalvoVioTheme=dark";
        Services.GetRequiredService<IHttpContextAccessor>().HttpContext = http;

        var cut = Render<ThemeToggle>();

        Assert.True(Services.GetRequiredService<ThemeService>().IsDarkMode);
        // Waits up to five seconds because the class may be added only after the first render has
        // finished.
        cut.WaitForAssertion(() => Assert.True(Evaluated(AddDark)), TimeSpan.FromSeconds(5));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ThemeService_PersistsTheThemeOnlyOnceKnown_TakingItFromADarkPage(bool pageAsked)
    {
        var theme = Services.GetRequiredService<ThemeService>();
        if (pageAsked)
        {
            // Every eval returns true, which the toggle takes as the page already being dark.
            JSInterop.Setup<bool>("eval", _ => true).SetResult(true);
            var cut = Render<ThemeToggle>();
            cut.WaitForAssertion(() => Assert.True(theme.IsDarkMode), TimeSpan.FromSeconds(5));
            cut.WaitForAssertion(() => Assert.True(Evaluated(AddDark)), TimeSpan.FromSeconds(5));
        }

        // Runs the persisting callbacks; the theme is stored only when it was learned from the
        // page, so with no page query TryTake fails and `dark` keeps its default false.
        PersistentState.TriggerOnPersisting();

        Assert.Equal(pageAsked, PersistentState.TryTake<bool>("RalvoVioTheme", out var dark));
        Assert.Equal(pageAsked, dark);
    }

    // J6: the hamburger toggles the shared sidebar state that the Sidebar is bound to.
    [Fact]
    public void NavbarHamburger_TogglesTheSidebarState_TheSidebarShowsItsItems()
    {
        var state = Services.GetRequiredService<SidebarStateService>();
        var navbar = Render<Navbar>(p => p
            .Add(c => c.Brand, "Brand")
            .Add(c => c.OnHamburgerClick, state.Toggle));
        var sidebar = Render<Sidebar>(p => p
            .Add(c => c.IsOpen, state.IsOpen)
            .Add(c => c.IsOpenChanged, v => state.IsOpen = v)
            .AddChildContent<SidebarItem>(i => i.Add(c => c.Label, "Home").Add(c => c.Path, "/")));
        Assert.Contains("Home", sidebar.Find("aside a").TextContent);

        navbar.Find("button[aria-label='Toggle sidebar']").Click();

        // The state starts open here, so one hamburger click leaves it closed.
        Assert.False(state.IsOpen);
        // Without an OnHamburgerClick handler the Navbar renders no hamburger button.
        Assert.Empty(Render<Navbar>(p => p.Add(c => c.Brand, "Brand")).FindAll("button"));
    }

    [Fact]
    public void Sidebar_WithoutIsOpenBinding_TheBackdropClosesIt_AndTheToggleOpensIt()
    {
        // With no IsOpen binding the Sidebar keeps its own open state, which starts open with a
        // backdrop.
        var cut = Render<Sidebar>(p => p.Add(c => c.Collapsible, true));

        // Clicking the backdrop closes the sidebar: the backdrop is removed and the aside slides
        // off-screen.
        cut.Find("div.inset-0").Click();
        Assert.Empty(cut.FindAll("div.inset-0"));
        Assert.Contains("-translate-x-full", cut.Find("aside").ClassList);

        cut.Find("aside button").Click();
        Assert.Contains("translate-x-0", cut.Find("aside").ClassList);
    }

    [Fact]
    public void SidebarItem_PreventDefault_KeepsTheLinkFromNavigating()
    {
        var cut = Render<SidebarItem>(p => p.Add(c => c.Path, "/x").Add(c => c.PreventDefault, true));
        // bUnit renders the preventDefault directive as this attribute, so its presence shows the
        // link's default navigation is suppressed.
        Assert.True(cut.Find("a").HasAttribute("blazor:onclick:preventDefault"));
    }
}
