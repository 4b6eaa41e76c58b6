/*
 * Holds the state and behaviour behind the rendered dialog: the visibility and closing flags, CSS
 * class strings computed from Options, and the handlers for confirm, cancel, backdrop click and
 * Escape. Visibility starts false, turns true shortly after the first render, and turns false
 * again on close. The class properties read it, so each re-render swaps hidden and visible classes
 * to drive the transition. Every close handler goes through CloseAsync, which is guarded by
 * _isClosing, waits for the exit transition, and then raises Options.OnClose followed by the
 * OnClose parameter.
 */
using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Constants;
using RalvoVio.UI.Enums;
using RalvoVio.UI.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace RalvoVio.UI.Components.Dialog;

public class DialogBase : RalvoVio.UI.Components.Base.ComponentBase
{
    /// <summary>
    /// Chooses between the hidden and visible classes in ComputedClass and DialogContentClass. It
    /// is false before the first render completes and again from the start of closing.
    /// </summary>
    private bool _isVisible;
    /// <summary>
    /// Set by the first close, so a double click during the close delay acts only once.
    /// </summary>
    private bool _isClosing;
    /// <summary>
    /// Filled by the element reference capture in the render tree and used to focus the wrapper
    /// after the first render.
    /// </summary>
    protected ElementReference DialogElement;

    /// <summary>
    /// Unique per dialog, so several open dialogs each label themselves with their own title.
    /// </summary>
    protected string TitleId { get; } = "dialog-title-" + Guid.NewGuid().ToString("N");

    /// <summary>
    /// Every class property and handler dereferences this without a null check, so it has to be
    /// supplied.
    /// </summary>
    [Parameter]
    public required DialogOptions Options { get; set; }

    /// <summary>
    /// Raised last in CloseAsync, after Options.OnClose. DialogContainer passes a callback here
    /// that removes this dialog from its list.
    /// </summary>
    [Parameter]
    public EventCallback OnClose { get; set; }

    /// <summary>
    /// The header renders when any of these is set. For example, with only ShowCloseButton true,
    /// the header holds just the close button.
    /// </summary>
    protected bool HasHeader =>
        Options.Header != null ||
        !string.IsNullOrWhiteSpace(Options.Title) ||
        Options.ShowCloseButton;

    /// <summary>
    /// With ShowCancelButton true but ConfirmText blank and no Footer, no footer renders at all, so
    /// the cancel button cannot appear without a confirm button.
    /// </summary>
    protected bool HasFooter => Options.Footer != null || HasDefaultButtons;

    protected bool HasDefaultButtons => !string.IsNullOrWhiteSpace(Options.ConfirmText);

    protected Dictionary<string, object> BuildDialogAttributes()
    {
        var attributes = new Dictionary<string, object>
        {
            ["class"] = ComputedClass,
            ["role"] = "dialog",
            ["aria-modal"] = "true",
        };

        // Only the default title element carries TitleId; a custom Header replaces it.
        if (Options.Header == null && !string.IsNullOrWhiteSpace(Options.Title))
        {
            attributes["aria-labelledby"] = TitleId;
        }

        // The attribute dictionary passes through MergeAttributes before it is spread onto the
        // wrapper div.
        return MergeAttributes(attributes);
    }

    /// <summary>
    /// These are the wrapper's classes. The backdrop blur is added only when the backdrop itself is
    /// shown, so BlurBackdrop with ShowBackdrop false adds nothing. Options.Position must be a key
    /// of PositionClasses, because the indexer throws on a missing key.
    /// </summary>
    protected string ComputedClass => new CssBuilder()
        .AddClass("fixed inset-0 z-50 flex")
        .AddClass(PositionClasses[Options.Position])
        .AddClass("transition-all duration-150")
        .AddClass("opacity-0", !_isVisible)
        .AddClass("opacity-100", _isVisible)
        .AddClass("bg-black/50 dark:bg-black/70", Options.ShowBackdrop)
        .AddClass("backdrop-blur-sm", Options.ShowBackdrop && Options.BlurBackdrop)
        .AddClass(Class)
        .Build();

    private static readonly Dictionary<DialogSize, string> SizeClasses = new()
    {
        [DialogSize.Xs] = "max-w-xs",
        [DialogSize.Sm] = "max-w-sm",
        [DialogSize.Md] = "max-w-md",
        [DialogSize.Lg] = "max-w-lg",
        [DialogSize.Xl] = "max-w-xl",
        [DialogSize.Full] = "max-w-full mx-4",
    };

    private static readonly Dictionary<DialogPosition, string> PositionClasses = new()
    {
        [DialogPosition.Center] = "items-center justify-center",
        [DialogPosition.Top] = "items-start justify-center pt-20",
        [DialogPosition.Bottom] = "items-end justify-center pb-20",
    };

    /// <summary>
    /// These are the transforms for the hidden state of each animation. Fade maps to an empty
    /// string, so only opacity changes.
    /// </summary>
    private static readonly Dictionary<DialogAnimation, string> AnimationClasses = new()
    {
        [DialogAnimation.Fade] = "",
        [DialogAnimation.Slide] = "translate-x-full",
        [DialogAnimation.Scale] = "scale-95",
        [DialogAnimation.SlideUp] = "translate-y-full",
        [DialogAnimation.SlideDown] = "-translate-y-full",
    };

    private static readonly Dictionary<DialogAnimation, string> AnimationVisibleClasses = new()
    {
        [DialogAnimation.Fade] = "",
        [DialogAnimation.Slide] = "translate-x-0",
        [DialogAnimation.Scale] = "scale-100",
        [DialogAnimation.SlideUp] = "translate-y-0",
        [DialogAnimation.SlideDown] = "translate-y-0",
    };

    /// <summary>
    /// With Slide, the panel first carries translate-x-full and then translate-x-0 once visible,
    /// and the transition moves it between the two. animate-scale-in is added whenever the panel is
    /// visible, whatever the animation.
    /// </summary>
    protected string DialogContentClass => new CssBuilder()
        .AddClass("relative bg-white dark:bg-neutral-800")
        .AddClass("w-full")
        .AddClass(SizeClasses[Options.Size])
        .AddClass(CommonStyles.RoundedClasses[Options.Rounded])
        .AddClass(CommonStyles.ShadowClasses[Options.Shadow])
        // Color.Default keeps the neutral surface; any other colour adds a top accent border.
        .AddClass("border-t-4 " + CommonStyles.BorderColorClasses[Options.Color], Options.Color != Color.Default)
        .AddClass("transition-all duration-150")
        .AddClass("animate-scale-in", _isVisible)
        .AddClass(AnimationClasses[Options.Animation], !_isVisible)
        .AddClass(AnimationVisibleClasses[Options.Animation], _isVisible)
        .AddClass("opacity-0", !_isVisible)
        .AddClass("opacity-100", _isVisible)
        .Build();

    protected string HeaderClass => new CssBuilder()
        .AddClass("flex items-center justify-between")
        .AddClass("px-6 py-5")
        .AddClass("border-b border-neutral-200 dark:border-neutral-700")
        .AddClass("text-neutral-900 dark:text-neutral-100 font-semibold text-lg")
        .Build();

    protected string BodyClass => new CssBuilder()
        .AddClass("px-6 py-5")
        .AddClass("text-neutral-700 dark:text-neutral-300")
        .Build();

    protected string FooterClass => new CssBuilder()
        .AddClass("flex items-center justify-end gap-3")
        .AddClass("px-6 py-5")
        .AddClass("border-t border-neutral-200 dark:border-neutral-700 bg-neutral-50 dark:bg-neutral-900")
        .Build();

    protected string CloseButtonClass => new CssBuilder()
        .AddClass("text-neutral-400 hover:text-neutral-600 dark:text-neutral-500 dark:hover:text-neutral-300")
        .AddClass("hover:bg-neutral-100 dark:hover:bg-neutral-700 rounded-lg p-1.5")
        .AddClass("transition-all duration-150")
        .Build();

    /// <summary>
    /// The dialog first renders with _isVisible false so the hidden classes reach the DOM, then the
    /// short delay and re-render flip it to visible, letting the CSS transition run instead of
    /// appearing instantly. The dialog element takes focus so it receives Escape.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await Task.Delay(10);
            _isVisible = true;
            StateHasChanged();
            await DialogElement.FocusAsync();
        }
    }

    protected async Task HandleConfirmAsync()
    {
        // This early check matters because CloseAsync's own guard runs only after OnConfirm.
        // Without it, a second click during the close wait would call OnConfirm again.
        if (_isClosing) return;
        // The confirm callback runs at click time, before the 300 ms wait and before either close
        // notification.
        Options.OnConfirm?.Invoke();
        await CloseAsync();
    }

    protected async Task HandleCancelAsync()
    {
        if (_isClosing) return;
        Options.OnCancel?.Invoke();
        await CloseAsync();
    }

    /// <summary>
    /// This handler has no guard of its own and relies on the check at the start of CloseAsync.
    /// </summary>
    protected async Task HandleBackdropClick()
    {
        if (Options.CloseOnBackdropClick)
        {
            await CloseAsync();
        }
    }

    protected async Task HandleKeyDown(KeyboardEventArgs e)
    {
        // The key must equal "Escape" exactly, and Options.CloseOnEscape can disable it.
        if (e.Key == "Escape" && Options.CloseOnEscape)
        {
            await CloseAsync();
        }
    }

    private async Task CloseAsync()
    {
        // Repeated calls during the wait, such as a double click, return here, so the
        // notifications run once.
        if (_isClosing) return;
        _isClosing = true;
        // Hiding first makes the re-render restore the hidden classes, so the exit transition
        // plays during the wait below.
        _isVisible = false;
        StateHasChanged();

        // The wait is longer than the 150 ms duration in the class strings, so the transition
        // finishes before the container removes the dialog.
        await Task.Delay(300);

        // Options.OnClose runs before the OnClose parameter, so it fires while the dialog is still
        // in the container's list.
        Options.OnClose?.Invoke();
        await OnClose.InvokeAsync();
    }
}
