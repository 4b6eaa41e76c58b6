using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.JSInterop;

namespace RalvoVio.UI.Services;

/// <summary>
/// Service to manage theme state (dark/light mode) across the app.
/// Supports persistence across the app with PersistentComponentState for SSR.
/// </summary>
public class ThemeService : IDisposable
{
    private readonly PersistentComponentState _persistentComponentState;
    private readonly IHttpContextAccessor? _httpContextAccessor;
    private readonly IJSRuntime _jsRuntime;
    private PersistingComponentStateSubscription _subscription;
    
    private bool _isDarkMode;
    private bool _initialized;
    private bool _classApplied;
    
    public event Action? OnThemeChanged;
    
    public bool IsDarkMode
    {
        get => _isDarkMode;
        private set
        {
            if (_isDarkMode != value)
            {
                _isDarkMode = value;
                OnThemeChanged?.Invoke();
            }
        }
    }

    public ThemeService(PersistentComponentState persistentComponentState, IJSRuntime jsRuntime, IHttpContextAccessor? httpContextAccessor = null)
    {
        _persistentComponentState = persistentComponentState;
        _jsRuntime = jsRuntime;
        _httpContextAccessor = httpContextAccessor;
        
        // Saves the current theme when prerendered state is persisted, so the interactive render
        // can restore it.
        _subscription = _persistentComponentState.RegisterOnPersisting(OnPersisting, RenderMode.InteractiveServer);
        
        // Try to read initial state from persistence or cookies
        InitializeState();
    }

    /// <summary>
    /// Persisted state wins over the cookie; if neither exists, _initialized stays false and
    /// InitializeAsync asks the DOM.
    /// </summary>
    private void InitializeState()
    {
        // 1. Try reading from persistence (Client side after hydration, or SSR loop)
        if (_persistentComponentState.TryTakeFromJson<bool>("RalvoVioTheme", out var isDark))
        {
            _isDarkMode = isDark;
            _initialized = true;
            return;
        }
        
        // 2. Try reading from cookie (Server side initial render)
        if (_httpContextAccessor?.HttpContext?.Request.Cookies.TryGetValue("RalvoVioTheme", out var themeCookie) == true)
        {
            // Any cookie value other than "dark" means light mode.
            _isDarkMode = themeCookie == "dark";
            _initialized = true;
        }
    }

    private Task OnPersisting()
    {
        // Only a known theme is persisted, so an unknown one is still asked of the page later.
        if (_initialized)
        {
            _persistentComponentState.PersistAsJson("RalvoVioTheme", _isDarkMode);
        }
        return Task.CompletedTask;
    }

    public async Task InitializeAsync()
    {
        // Once state is known and the class is on <html>, the DOM is never consulted again.
        if (_initialized && _classApplied) return;
        
        try 
        {
            // Check DOM state as fallback while the state is unknown
            var isDark = _initialized ? _isDarkMode : await _jsRuntime.InvokeAsync<bool>("eval", 
                @"(function() { return document.documentElement.classList.contains('dark') || (window.matchMedia && window.matchMedia('(prefers-color-scheme: dark)').matches); })()");
            
            if (isDark != _isDarkMode)
            {
                _isDarkMode = isDark;
                OnThemeChanged?.Invoke();
            }
            
            // Skipped when the JS call throws (for example during prerendering), so a later call
            // can try again.
            _initialized = true;

            // State from persistence, the cookie or prefers-color-scheme gets the class the way
            // SetThemeAsync sets it; retried by a later call when this JS call throws.
            await ApplyThemeClassAsync(_isDarkMode);
            _classApplied = true;
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error initializing theme: " + ex.Message);
        }
    }
    
    public void InitializeFromDom(bool isDark)
    {
        if (_initialized) return;
        
        if (_isDarkMode != isDark)
        {
            _isDarkMode = isDark;
            OnThemeChanged?.Invoke();
        }
        
        _initialized = true;
    }
    
    public async Task SetThemeAsync(bool isDark)
    {
        // The setter raises OnThemeChanged, which updates the cookie, before the DOM class is
        // changed. A theme set here is known, so it is persisted.
        IsDarkMode = isDark;
        _initialized = true;
        
        try
        {
            await ApplyThemeClassAsync(isDark);
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error setting theme: " + ex.Message);
        }
    }

    private ValueTask ApplyThemeClassAsync(bool isDark) =>
        _jsRuntime.InvokeVoidAsync("eval", 
            $"if ({isDark.ToString().ToLower()}) {{ document.documentElement.classList.add('dark'); }} else {{ document.documentElement.classList.remove('dark'); }}");

    /// <summary>
    /// Fire-and-forget; SetThemeAsync catches its own JS errors.
    /// </summary>
    public void SetTheme(bool isDark) => _ = SetThemeAsync(isDark);
    
    public async Task ToggleThemeAsync() => await SetThemeAsync(!IsDarkMode);
    
    public void ToggleTheme() => _ = ToggleThemeAsync();

    public void Dispose()
    {
        _subscription.Dispose();
    }
}
