/*
 * Cascades this provider to its descendants so they can read and change the dark-mode flag, which
 * lives in the injected ThemeService. The service is initialized before the provider subscribes to
 * its change event, each change causes a re-render, and Dispose removes the subscription.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using RalvoVio.UI.Services;

namespace RalvoVio.UI.Components.Theme
{
    public class ThemeProvider : ComponentBase, IDisposable
    {
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Inject] private ThemeService ThemeService { get; set; }
        // Resolved so that the cookie is written for theme changes made through the provider or
        // the service alone; CookieThemeService subscribes in its constructor.
        [Inject] private CookieThemeService CookieThemeService { get; set; }

        public bool IsDarkMode => ThemeService.IsDarkMode;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A named cascading value only reaches descendants whose cascading parameter asks for
            // the same "ThemeProvider" name.
            builder.OpenComponent<CascadingValue<ThemeProvider>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "Name", "ThemeProvider");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.AddContent(4, ChildContent);
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            await ThemeService.InitializeAsync();
            ThemeService.OnThemeChanged += OnThemeChanged;
        }

        private void OnThemeChanged()
        {
            // InvokeAsync runs the re-render on the component's dispatcher, since the event may be
            // raised from another thread.
            InvokeAsync(StateHasChanged);
        }

        public void SetTheme(bool isDark)
        {
            ThemeService.SetTheme(isDark);
        }

        public void ToggleTheme()
        {
            ThemeService.ToggleTheme();
        }

        public void Dispose()
        {
            // Unsubscribing stops the service from keeping this disposed component alive and
            // calling StateHasChanged on it.
            ThemeService.OnThemeChanged -= OnThemeChanged;
        }
    }
}
