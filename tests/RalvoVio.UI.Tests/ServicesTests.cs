/*
 * Resolves each service the components inject from the test context's container, failing if any is
 * unregistered, and renders ThemeToggle to check that no Razor `@on` event attribute is left as
 * literal text in the markup.
 */
using Microsoft.Extensions.DependencyInjection;
using RalvoVio.UI.Components.Theme;
using RalvoVio.UI.Services;

namespace RalvoVio.UI.Tests;

public class ServicesTests : LibraryTestContext
{
    [Fact]
    public void AddRalvoVioUIServices_RegistersWhatTheComponentsInject()
    {
        Assert.NotNull(Services.GetRequiredService<ThemeService>());
        Assert.NotNull(Services.GetRequiredService<CookieThemeService>());
        Assert.NotNull(Services.GetRequiredService<DialogService>());
        Assert.NotNull(Services.GetRequiredService<ToastService>());
        Assert.NotNull(Services.GetRequiredService<SidebarStateService>());

        var toggle = Render<ThemeToggle>();
        Assert.DoesNotContain("@on", toggle.Markup);
    }
}
