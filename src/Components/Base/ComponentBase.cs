using RalvoVio.UI.Abstractions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using RalvoVio.UI.Services;

namespace RalvoVio.UI.Components.Base;

/// <summary>
/// Base class for all RalvoVio components providing common functionality.
/// </summary>
public abstract class ComponentBase : Microsoft.AspNetCore.Components.ComponentBase, IThemedComponent, IDisposable
{
    /// <summary>
    /// Cached so the generated id stays the same across renders; a fresh Guid each time would break
    /// aria references pointing at it.
    /// </summary>
    private string? _generatedId;

    /// <summary>
    /// Theme service injected for theme-aware components.
    /// </summary>
    [Inject]
    protected ThemeService? ThemeService { get; set; }

    /// <summary>
    /// Additional CSS classes to apply to the component.
    /// </summary>
    [Parameter]
    public string? Class { get; set; }

    /// <summary>
    /// Additional HTML attributes to be applied to the root element.
    /// </summary>
    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object>? AdditionalAttributes { get; set; }

    /// <summary>
    /// Explicit dark mode override. If null, uses ThemeService.
    /// </summary>
    [Parameter]
    public bool? DarkMode { get; set; }

    /// <summary>
    /// Gets whether to use dark mode colors.
    /// </summary>
    protected bool IsDarkMode => DarkMode ?? ThemeService?.IsDarkMode ?? false;

    /// <inheritdoc />
    protected override void OnInitialized()
    {
        base.OnInitialized();
        if (ThemeService != null)
        {
            // Subscribed once at initialization; Dispose must remove the same handler or the
            // service keeps this component alive and re-renders it after removal.
            ThemeService.OnThemeChanged += HandleThemeChanged;
        }
    }

    private void HandleThemeChanged()
    {
        // Theme changes can be raised off the renderer's sync context, so the re-render is
        // marshalled through InvokeAsync rather than calling StateHasChanged directly.
        InvokeAsync(StateHasChanged);
    }

    /// <inheritdoc />
    public virtual void Dispose()
    {
        // ThemeService is optional, so both subscribe and unsubscribe are guarded; with no
        // service, IsDarkMode falls back to DarkMode or false.
        if (ThemeService != null)
        {
            ThemeService.OnThemeChanged -= HandleThemeChanged;
        }
    }

    /// <summary>
    /// Whether the component is disabled.
    /// </summary>
    [Parameter]
    public bool Disabled { get; set; }

    /// <summary>
    /// Whether the component is read-only.
    /// </summary>
    [Parameter]
    public bool ReadOnly { get; set; }

    /// <summary>
    /// Whether the component is in a loading state.
    /// </summary>
    [Parameter]
    public bool Loading { get; set; }

    /// <summary>
    /// Optional explicit id applied to the root element. When not provided an id is generated automatically.
    /// </summary>
    [Parameter]
    public string? Id { get; set; }

    /// <summary>
    /// Gets the resolved component id used for aria associations. Generates a stable id when none provided.
    /// </summary>
    protected string ComponentId => !string.IsNullOrWhiteSpace(Id) ? Id : (_generatedId ??= $"tc-{Guid.NewGuid():N}");

    /// <summary>
    /// Accessibility label attribute (aria-label).
    /// </summary>
    [Parameter]
    public string? AriaLabel { get; set; }

    /// <summary>
    /// Accessibility labelled-by reference (aria-labelledby).
    /// </summary>
    [Parameter]
    public string? AriaLabelledBy { get; set; }

    /// <summary>
    /// Accessibility described-by reference (aria-describedby).
    /// </summary>
    [Parameter]
    public string? AriaDescribedBy { get; set; }

    /// <summary>
    /// Whether the component is required (aria-required) for assistive technologies.
    /// </summary>
    [Parameter]
    public bool? AriaRequired { get; set; }

    /// <summary>
    /// Whether the component currently has invalid content (aria-invalid).
    /// </summary>
    [Parameter]
    public bool? AriaInvalid { get; set; }

    /// <summary>
    /// Event callback fired when the component is clicked.
    /// </summary>
    [Parameter]
    public EventCallback<MouseEventArgs> OnClick { get; set; }

    /// <summary>
    /// Event callback fired when the mouse enters the component.
    /// </summary>
    [Parameter]
    public EventCallback<MouseEventArgs> OnMouseEnter { get; set; }

    /// <summary>
    /// Event callback fired when the mouse leaves the component.
    /// </summary>
    [Parameter]
    public EventCallback<MouseEventArgs> OnMouseLeave { get; set; }

    /// <summary>
    /// Event callback fired when the component receives focus.
    /// </summary>
    [Parameter]
    public EventCallback<FocusEventArgs> OnFocus { get; set; }

    /// <summary>
    /// Event callback fired when the component loses focus.
    /// </summary>
    [Parameter]
    public EventCallback<FocusEventArgs> OnBlur { get; set; }

    /// <summary>
    /// Handles click events with disabled state checking.
    /// </summary>
    /// <param name="args">Mouse event arguments</param>
    protected async Task HandleClickAsync(MouseEventArgs args)
    {
        // Clicks are swallowed while disabled or loading, so OnClick never sees them in those
        // states.
        if (Disabled || Loading)
            return;

        await OnClick.InvokeAsync(args);
    }

    /// <summary>
    /// Builds common ARIA attributes based on the component's accessibility parameters.
    /// </summary>
    /// <returns>Dictionary of ARIA attributes</returns>
    protected Dictionary<string, object> BuildAriaAttributes()
    {
        var attributes = new Dictionary<string, object>();

        if (!string.IsNullOrWhiteSpace(AriaLabel))
            attributes["aria-label"] = AriaLabel;

        if (!string.IsNullOrWhiteSpace(AriaLabelledBy))
            attributes["aria-labelledby"] = AriaLabelledBy;

        if (!string.IsNullOrWhiteSpace(AriaDescribedBy))
            attributes["aria-describedby"] = AriaDescribedBy;

        // Booleans render as "true"/"false"; a null leaves the attribute out entirely rather than
        // writing "false".
        if (AriaRequired.HasValue)
            attributes["aria-required"] = AriaRequired.Value.ToString().ToLowerInvariant();

        if (AriaInvalid.HasValue)
            attributes["aria-invalid"] = AriaInvalid.Value.ToString().ToLowerInvariant();

        // Only added when disabled; an enabled component emits no aria-disabled at all.
        if (Disabled)
            attributes["aria-disabled"] = "true";

        return attributes;
    }

    /// <summary>
    /// Merges the given built attributes with any AdditionalAttributes captured from parent routing (unmatched values).
    /// AdditionalAttributes override built attributes when conflicts occur.
    /// </summary>
    /// <param name="builtAttributes">Attributes constructed by the component.</param>
    /// <returns>Merged dictionary.</returns>
    protected Dictionary<string, object> MergeAttributes(Dictionary<string, object>? builtAttributes = null)
    {
        // Copies the input so the caller's dictionary is never mutated; a null argument yields
        // just the captured attributes.
        var merged = new Dictionary<string, object>(builtAttributes ?? new Dictionary<string, object>());
        if (AdditionalAttributes != null)
        {
            foreach (var kv in AdditionalAttributes)
            {
                // Later writes win, so a parent's unmatched attribute replaces a built one with
                // the same key, e.g. a passed aria-label overrides AriaLabel.
                merged[kv.Key] = kv.Value;
            }
        }
        return merged;
    }
}
