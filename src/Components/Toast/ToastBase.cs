using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Enums;
using RalvoVio.UI.Services;
using Microsoft.AspNetCore.Components;

namespace RalvoVio.UI.Components.Toast;

/// <summary>
/// ToastBase - Componente Toast Enterprise-Grade.
/// Usa i tratti condivisi per variant, size e color.
/// </summary>
public class ToastBase : RalvoVio.UI.Components.Base.ComponentBase, IDisposable
{
    // === STATO INTERNO ===

    private double _progressPercentage = 100;
    /// <summary>
    /// Starts true, so the first render is already visible and the first-render update in
    /// OnAfterRenderAsync changes nothing by itself.
    /// </summary>
    private bool _isVisible = true;
    /// <summary>
    /// The close timer and the progress timer, both stopped on Dispose; the progress timer also
    /// stops and disposes itself once it reaches zero.
    /// </summary>
    private System.Timers.Timer? _timer;
    private System.Timers.Timer? _progressTimer;

    /// <summary>
    /// Milliseconds between progress bar updates.
    /// </summary>
    protected const int ProgressUpdateInterval = 50;

    /// <summary>
    /// Titolo del toast (opzionale).
    /// </summary>
    [Parameter]
    public string? Title { get; set; }

    /// <summary>
    /// Messaggio del toast.
    /// </summary>
    [Parameter]
    public string Message { get; set; } = string.Empty;

    /// <summary>
    /// Colore semantico del toast.
    /// </summary>
    [Parameter]
    public Color Color { get; set; }

    /// <summary>
    /// Dimensione del toast.
    /// </summary>
    [Parameter]
    public Size Size { get; set; } = Size.Md;

    /// <summary>
    /// Mostra il pulsante di chiusura.
    /// </summary>
    [Parameter]
    public bool ShowCloseButton { get; set; } = true;

    /// <summary>
    /// Mostra l'icona.
    /// </summary>
    [Parameter]
    public bool ShowIcon { get; set; } = true;

    /// <summary>
    /// Contenuto personalizzato dell'icona.
    /// </summary>
    [Parameter]
    public RenderFragment? IconContent { get; set; }

    /// <summary>
    /// Mostra la progress bar.
    /// </summary>
    [Parameter]
    public bool ShowProgressBar { get; set; } = true;

    /// <summary>
    /// Durata in millisecondi (0 = permanente).
    /// </summary>
    [Parameter]
    public int Duration { get; set; } = 5000;

    /// <summary>
    /// Variant dell'icona (se ShowIcon è true).
    /// </summary>
    [Parameter]
    public IconName? IconName { get; set; }

    /// <summary>
    /// Callback quando il toast viene chiuso.
    /// </summary>
    [Parameter]
    public EventCallback OnClose { get; set; }

    /// <summary>
    /// Rounded del componente.
    /// </summary>
    [Parameter]
    public Rounded Rounded { get; set; } = Rounded.Lg;

    /// <summary>
    /// Ombra del componente.
    /// </summary>
    [Parameter]
    public Shadow Shadow { get; set; } = Shadow.Lg;

    // === PROPRIETÀ COMPUTATE ===

    protected string ComputedClass
        => new CssBuilder()
        .AddClass("overflow-hidden transition-all duration-150")
        .AddClass("pointer-events-auto")
        .AddClass(SizeClasses[Size])
        .AddClass(ColorClasses[Color])
        .AddClass(RoundedClasses[Rounded])
        .AddClass(ShadowClasses[Shadow])
        .AddClass("relative opacity-100 translate-x-0 scale-y-100", _isVisible)
        .AddClass("absolute opacity-0 translate-x-full scale-y-0 h-0 pointer-events-none", !_isVisible)
        .AddClass(Class)
        .Build();

    protected string IconClass
        => new CssBuilder()
        .AddClass("text-xl")
        .AddClass(IconColorClasses[Color])
        .Build();

    protected string TitleClass
        => new CssBuilder()
        .AddClass("font-semibold mb-1")
        .Build();

    protected string MessageClass
        => new CssBuilder()
        .AddClass("text-sm opacity-90")
        .Build();

    protected string CloseButtonClass
        => new CssBuilder()
        .AddClass("flex-shrink-0 inline-flex items-center justify-center")
        .AddClass("w-6 h-6 rounded-md")
        .AddClass("hover:bg-black dark:hover:bg-white hover:bg-opacity-10 dark:hover:bg-opacity-10")
        .AddClass("transition-colors duration-150")
        .AddClass("text-current opacity-60 hover:opacity-100")
        .Build();

    protected string ProgressBarColorClass
        => ProgressBarColorClasses[Color];

    protected double ProgressPercentage => _progressPercentage;

    // === METODI ===

    /// <summary>
    /// Mapping Size → padding e text size.
    /// NOTA: Classi Tailwind utilizzate (verificate in Tailwind v4):
    /// - text-xs: riduce dimensione testo per size compact
    /// - p-2: padding ridotto per toast molto piccolo
    /// </summary>
    private static readonly Dictionary<Size, string> SizeClasses = new()
    {
        [Size.Xs] = "text-xs p-2",
        [Size.Sm] = "text-sm p-3",
        [Size.Md] = "text-sm p-4",
        [Size.Lg] = "text-base p-5",
        [Size.Xl] = "text-lg p-6"
    };

    /// <summary>
    /// Mapping Color → bg-*, border-* e text-*.
    /// NOTA: Classi Tailwind utilizzate:
    /// - bg-white, bg-neutral-50, dark:bg-neutral-800: sfondo per variant default/secondary
    /// - border-neutral-200, dark:border-neutral-700: bordo per variant default/secondary
    /// - text-neutral-900, dark:text-neutral-100: testo per variant default/secondary
    /// - bg-*-50/80, dark:bg-*-950/80: sfondo semantico con opacità coerente (80%)
    /// - shadow-lg: ombra di default per tutti i variant
    /// </summary>
    private static readonly Dictionary<Color, string> ColorClasses = new()
    {
        [Color.Default] = "bg-white dark:bg-neutral-800 border border-neutral-200 dark:border-neutral-700 text-neutral-900 dark:text-neutral-100 shadow-lg",
        [Color.Primary] = "bg-primary-50/80 dark:bg-primary-950/80 border border-primary-200 dark:border-primary-800 text-primary-900 dark:text-primary-100 shadow-lg",
        [Color.Secondary] = "bg-neutral-50 dark:bg-neutral-800 border border-neutral-200 dark:border-neutral-700 text-neutral-900 dark:text-neutral-100 shadow-lg",
        [Color.Success] = "bg-success-50/80 dark:bg-success-950/80 border border-success-200 dark:border-success-800 text-success-900 dark:text-success-100 shadow-lg",
        [Color.Warning] = "bg-warning-50/80 dark:bg-warning-950/80 border border-warning-200 dark:border-warning-800 text-warning-900 dark:text-warning-100 shadow-lg",
        [Color.Danger] = "bg-error-50/80 dark:bg-error-950/80 border border-error-200 dark:border-error-800 text-error-900 dark:text-error-100 shadow-lg",
        [Color.Info] = "bg-info-50/80 dark:bg-info-950/80 border border-info-200 dark:border-info-800 text-info-900 dark:text-info-100 shadow-lg"
    };

    /// <summary>
    /// Mapping Color → icon color.
    /// </summary>
    private static readonly Dictionary<Color, string> IconColorClasses = new()
    {
        [Color.Default] = "text-neutral-500",
        [Color.Primary] = "text-primary-500",
        [Color.Secondary] = "text-neutral-500",
        [Color.Success] = "text-success-500",
        [Color.Warning] = "text-warning-500",
        [Color.Danger] = "text-error-500",
        [Color.Info] = "text-info-500"
    };

    /// <summary>
    /// Mapping Color → progress bar color.
    /// </summary>
    private static readonly Dictionary<Color, string> ProgressBarColorClasses = new()
    {
        [Color.Default] = "bg-neutral-400",
        [Color.Primary] = "bg-primary-600",
        [Color.Secondary] = "bg-neutral-600",
        [Color.Success] = "bg-success-600",
        [Color.Warning] = "bg-warning-600",
        [Color.Danger] = "bg-error-600",
        [Color.Info] = "bg-info-600"
    };
    
    /// <summary>
    /// Mapping Rounded → border-radius.
    /// </summary>
    private static readonly Dictionary<Rounded, string> RoundedClasses = new()
    {
        [Rounded.None] = "rounded-none",
        [Rounded.Sm] = "rounded-sm",
        [Rounded.Md] = "rounded-md",
        [Rounded.Lg] = "rounded-lg",
        [Rounded.Xl] = "rounded-xl",
        [Rounded.Full] = "rounded-full"
    };

    /// <summary>
    /// Mapping Shadow → box-shadow.
    /// </summary>
    private static readonly Dictionary<Shadow, string> ShadowClasses = new()
    {
        [Shadow.None] = "shadow-none",
        [Shadow.Xs] = "shadow-xs",
        [Shadow.Sm] = "shadow-sm",
        [Shadow.Md] = "shadow-md",
        [Shadow.Lg] = "shadow-lg",
        [Shadow.Xl] = "shadow-xl",
        [Shadow.Xxl] = "shadow-2xl"
    };

    /// <summary>
    /// Order matters: ARIA attributes from the base overwrite the defaults here, and
    /// MergeAttributes applies the caller's attributes last.
    /// </summary>
    protected Dictionary<string, object> BuildToastAttributes()
    {
        var toastAttrs = new Dictionary<string, object>
        {
            ["class"] = ComputedClass,
            ["role"] = "alert",
            ["aria-live"] = "assertive",
            ["aria-atomic"] = "true"
        };

        if (!string.IsNullOrWhiteSpace(Id))
        {
            toastAttrs["id"] = Id;
        }

        // Add ARIA attributes using base ComponentBase method
        foreach (var attr in BuildAriaAttributes())
        {
            toastAttrs[attr.Key] = attr.Value;
        }

        // Merge with user-provided attributes (user attributes take precedence)
        return MergeAttributes(toastAttrs);
    }

    /// <summary>
    /// Inizializza il timeout per auto-close e la progress bar.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();

        // A Duration of 0 or less means no auto-close and no progress bar.
        if (Duration > 0)
        {
            StartTimer();
        }
    }

    /// <summary>
    /// Anima il toast all'ingresso.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await Task.Delay(10);
            _isVisible = true;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Avvia il timer per auto-close.
    /// </summary>
    private void StartTimer()
    {
        _timer = new System.Timers.Timer(Duration);
        // System.Timers fires on a thread-pool thread, so HandleAutoCloseAsync marshals back to
        // the renderer through InvokeAsync.
        _timer.Elapsed += async (_, _) => await HandleAutoCloseAsync();
        // Fires once; the toast closes only once from the timer.
        _timer.AutoReset = false;
        _timer.Start();

        // Progress bar
        if (ShowProgressBar)
        {
            // Example: 5000 ms / 50 ms = 100 steps, so each tick removes 1%. Integer division
            // means a Duration under 50 gives 0 steps, and the decrement becomes infinity, which
            // empties the bar on the first tick.
            var totalSteps = Duration / ProgressUpdateInterval;
            var decrementPerStep = 100.0 / totalSteps;

            var progressTimer = _progressTimer = new System.Timers.Timer(ProgressUpdateInterval);
            progressTimer.Elapsed += (_, _) =>
            {
                _progressPercentage -= decrementPerStep;

                if (_progressPercentage <= 0)
                {
                    _progressPercentage = 0;
                    progressTimer.Stop();
                    progressTimer.Dispose();
                }

                // The tick runs off the render thread, so the re-render has to go through
                // InvokeAsync.
                InvokeAsync(StateHasChanged);
            };
            progressTimer.Start();
        }
    }

    /// <summary>
    /// Gestisce la chiusura manuale del toast.
    /// </summary>
    protected async Task HandleCloseAsync()
    {
        // The hidden classes play the exit transition first; OnClose waits 300 ms so the animation
        // can finish before the parent removes the toast. The close timer is stopped, so it does
        // not close the toast a second time.
        _timer?.Stop();
        _isVisible = false;
        StateHasChanged();

        // Aspetta animazione
        await Task.Delay(300);
        await OnClose.InvokeAsync();
    }

    /// <summary>
    /// Gestisce l'auto-chiusura dal timer.
    /// </summary>
    private async Task HandleAutoCloseAsync()
    {
        await InvokeAsync(async () =>
        {
            await HandleCloseAsync();
        });
    }

    /// <summary>
    /// Restituisce la variant dell'icona default basata sullo stato.
    /// </summary>
    protected IconName GetDefaultIconName()
    {
        // Default and Secondary fall back to the info icon, the same as Primary and Info.
        return Color switch
        {
            Color.Success => RalvoVio.UI.Enums.IconName.CheckCircle,
            Color.Danger => RalvoVio.UI.Enums.IconName.XCircle,
            Color.Warning => RalvoVio.UI.Enums.IconName.AlertTriangle,
            Color.Primary or Color.Info => RalvoVio.UI.Enums.IconName.InfoCircle,
            _ => RalvoVio.UI.Enums.IconName.InfoCircle
        };
    }

    /// <summary>
    /// Dispose del timer.
    /// </summary>
    public override void Dispose()
    {
        // Stopping the close timer keeps a late Elapsed event from calling into a component that
        // has already been disposed.
        _timer?.Stop();
        _timer?.Dispose();
        _progressTimer?.Stop();
        _progressTimer?.Dispose();
        base.Dispose();
    }
}
