using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Enums;
using RalvoVio.UI.Services;
using Microsoft.AspNetCore.Components;

namespace RalvoVio.UI.Components.Toast;

/// <summary>
/// Base class for ToastContainer providing programmatic rendering support.
/// </summary>
public class ToastContainerBase : Base.ComponentBase, IDisposable
{
    /// <summary>
    /// Injected singleton-style event source; this container only renders what arrives through its
    /// OnShow and OnClose events.
    /// </summary>
    [Inject] private ToastService ToastService { get; set; } = default!;

    /// <summary>
    /// Gets or sets the position of the toast container.
    /// </summary>
    [Parameter]
    public ToastPosition Position { get; set; } = ToastPosition.TopRight;

    /// <summary>
    /// Gets or sets the size of toasts.
    /// </summary>
    [Parameter]
    public Size Size { get; set; } = Size.Md;

    /// <summary>
    /// Gets or sets the maximum number of toasts to display simultaneously.
    /// </summary>
    [Parameter]
    public int MaxToasts { get; set; } = 5;

    /// <summary>
    /// Gets or sets whether to show gradient icons.
    /// </summary>
    [Parameter]
    public bool ShowIcons { get; set; } = true;

    /// <summary>
    /// Gets or sets whether to show progress bars.
    /// </summary>
    [Parameter]
    public bool ShowProgressBar { get; set; } = true;

    /// <summary>
    /// Gets or sets the rounded corner style.
    /// </summary>
    [Parameter]
    public Rounded Rounded { get; set; } = Rounded.Lg;

    /// <summary>
    /// Gets or sets the shadow style.
    /// </summary>
    [Parameter]
    public Shadow Shadow { get; set; } = Shadow.Lg;

    /// <summary>
    /// Gets or sets the additional CSS classes for toasts.
    /// </summary>
    [Parameter]
    public string ToastClass { get; set; } = string.Empty;

    /// <summary>
    /// Insertion order is display order: the oldest toast is first and is the one evicted when the
    /// limit is reached.
    /// </summary>
    protected List<ToastNotification> Notifications { get; set; } = new();

    /// <summary>
    /// Covers every ToastPosition value; a value missing here would make the indexer in
    /// ComputedClass throw KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<ToastPosition, string> PositionClasses = new()
    {
        { ToastPosition.TopLeft, "top-4 left-4" },
        { ToastPosition.TopCenter, "top-4 left-1/2 -translate-x-1/2" },
        { ToastPosition.TopRight, "top-4 right-4" },
        { ToastPosition.BottomLeft, "bottom-4 left-4" },
        { ToastPosition.BottomCenter, "bottom-4 left-1/2 -translate-x-1/2" },
        { ToastPosition.BottomRight, "bottom-4 right-4" }
    };

    /// <summary>
    /// pointer-events-none lets clicks pass through the empty stack area, so the toasts themselves
    /// must re-enable pointer events to stay clickable.
    /// </summary>
    protected string ComputedClass => new Builders.CssBuilder()
        .AddClass("fixed z-50") // Fixed position, high z-index
        .AddClass("flex flex-col gap-3") // Vertical stack with spacing
        .AddClass("pointer-events-none") // Container doesn't block clicks
        .AddClass("w-full max-w-sm") // Responsive width
        .AddClass(PositionClasses[Position]) // Position
        .AddClass(Class) // Additional classes
        .Build();

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Subscribe to notifications
        ToastService.OnShow += HandleShowNotification;
        // Handlers are attached for the component's lifetime and must be detached in Dispose, or
        // the service keeps this instance alive and keeps calling it.
        ToastService.OnClose += HandleCloseNotification;
    }

    /// <summary>
    /// May run on a thread outside the renderer, so the list change and the rendering are
    /// marshalled through InvokeAsync rather than run directly.
    /// </summary>
    private void HandleShowNotification(ToastNotification notification)
    {
        _ = InvokeAsync(() =>
        {
            // Ensure max toasts limit
            if (Notifications.Count >= MaxToasts)
            {
                // Only one toast is dropped per new arrival, so with MaxToasts 5 and 5 shown,
                // the oldest goes and the count stays 5; a MaxToasts of zero or less still lets
                // every new toast through.
                var firstNotification = Notifications.FirstOrDefault();
                if (firstNotification != null)
                {
                    Notifications.Remove(firstNotification);
                }
            }

            Notifications.Add(notification);
            StateHasChanged();
        });
    }

    /// <summary>
    /// A close from the service and a close from the toast's own button both end here; an unknown
    /// or already removed id is ignored.
    /// </summary>
    private void HandleCloseNotification(Guid id)
    {
        _ = InvokeAsync(() => RemoveNotification(id));
    }

    protected void RemoveNotification(Guid id)
    {
        var notification = Notifications.FirstOrDefault(n => n.Id == id);
        if (notification != null)
        {
            Notifications.Remove(notification);
            _ = InvokeAsync(StateHasChanged);
        }
    }

    public override void Dispose()
    {
        // Unsubscribe from events
        ToastService.OnShow -= HandleShowNotification;
        // Must mirror the subscriptions in OnInitialized exactly, using the same method groups,
        // for the removal to take effect.
        ToastService.OnClose -= HandleCloseNotification;

        base.Dispose();
    }
}
