/*
 * Renders a theme toggle button that stays in step with ThemeService. It subscribes to the
 * service's change event on init, asks the service to initialize once after the first render,
 * re-renders on every change, and unsubscribes on dispose so the service keeps no reference to a
 * removed component.
 */
using RalvoVio.UI.Services;
using Microsoft.AspNetCore.Components;

namespace RalvoVio.UI.Components.Theme;

public partial class ThemeToggle : ComponentBase, IDisposable
{
    [Inject] private ThemeService ThemeService { get; set; } = null!;
    [Inject] private CookieThemeService CookieThemeService { get; set; } = null!;


    [Parameter] public string? Class { get; set; }

    [Parameter] public string IconSize { get; set; } = "h-5 w-5";

    [Parameter] public bool ShowLabel { get; set; }

    [Parameter] public string DarkModeLabel { get; set; } = "Dark";

    [Parameter] public string LightModeLabel { get; set; } = "Light";

    private string ComputedClass => $"p-2 rounded-md transition-colors hover:bg-neutral-100 dark:hover:bg-neutral-800 {Class}";

    private string IconClass => $"{IconSize} text-neutral-700 dark:text-neutral-300";

    protected override void OnInitialized()
    {
        ThemeService.OnThemeChanged += OnThemeChanged;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
            await ThemeService.InitializeAsync();
    }

    /// <summary>
    /// The event can be raised outside the renderer's context, so InvokeAsync moves StateHasChanged
    /// onto the component's dispatcher.
    /// </summary>
    private void OnThemeChanged() => InvokeAsync(StateHasChanged);

    private void ToggleTheme() => ThemeService.ToggleTheme();

    public void Dispose()
    {
        ThemeService.OnThemeChanged -= OnThemeChanged;
    }
}
