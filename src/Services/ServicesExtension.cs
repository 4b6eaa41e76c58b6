using Microsoft.Extensions.DependencyInjection;

namespace RalvoVio.UI.Services;

public static class ServicesExtension
{
    /// <summary>
    /// The library's services are scoped, so each circuit or request gets its own theme, dialog,
    /// toast and sidebar state; IHttpContextAccessor is the framework's singleton.
    /// </summary>
    public static IServiceCollection AddRalvoVioUIServices(this IServiceCollection services)
    {
        // ThemeService reads the theme cookie of the server render through IHttpContextAccessor.
        services.AddHttpContextAccessor();
        services.AddScoped<ThemeService>();
        // CookieThemeService subscribes to ThemeService in its constructor, so it must be resolved
        // before theme changes are recorded.
        services.AddScoped<CookieThemeService>();
        services.AddScoped<DialogService>();
        services.AddScoped<ToastService>();
        services.AddScoped<SidebarStateService>();
        return services;
    }
}
