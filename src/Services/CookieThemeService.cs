using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components;

namespace RalvoVio.UI.Services;

/// <summary>
/// Service to persist theme preferences in cookies for static SSR pages
/// </summary>
public class CookieThemeService : IDisposable
{
    private readonly IJSRuntime _jsRuntime;
    private readonly ThemeService _themeService;
    private readonly NavigationManager _navigationManager;
    private const string CookieName = "RalvoVioTheme";
    private const int CookieDays = 365;

    public CookieThemeService(IJSRuntime jsRuntime, ThemeService themeService, NavigationManager navigationManager)
    {
        _jsRuntime = jsRuntime;
        _themeService = themeService;
        _navigationManager = navigationManager;
        
        // Subscribe to theme changes from ThemeService
        _themeService.OnThemeChanged += OnThemeChanged;
    }

    /// <summary>
    /// Runs on every ThemeService change and rewrites the cookie so the next server render reads
    /// the same theme.
    /// </summary>
    private void OnThemeChanged()
    {
        // Read the new theme from ThemeService
        var theme = _themeService.IsDarkMode ? "dark" : "light";
        
        // Update cookie via JS
        var expires = DateTime.UtcNow.AddDays(CookieDays).ToString("R");
        // Expires uses RFC 1123 format ("R"), which document.cookie expects; path=/ makes the
        // cookie visible to every page.
        var cookieValue = $"{CookieName}={theme}; expires={expires}; path=/; SameSite=Lax";
        
        // Secure is added only when the current page is https, so the cookie still gets set over
        // plain http.
        if (_navigationManager.Uri.StartsWith("https", StringComparison.OrdinalIgnoreCase))
        {
            cookieValue += "; Secure";
        }
        
        try 
        {
            // Fire-and-forget: the call is not awaited, so this catch only sees exceptions thrown
            // synchronously, not a rejected task.
            _ = _jsRuntime.InvokeVoidAsync("eval", $"document.cookie = \"{cookieValue}\"");
        }
        catch 
        {
            // Ignore JS errors during prerendering
        }
    }

    public void Dispose()
    {
        _themeService.OnThemeChanged -= OnThemeChanged;
    }
}
