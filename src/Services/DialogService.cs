/*
 * Lets code open and close dialogs without holding a component. Each Show builds a DialogInstance
 * with a new Guid and raises OnShow, and Close raises OnClose with that id, or with Guid.Empty
 * from CloseAll. Alert, Confirm, the Show overloads and ShowCustom return the id at once.
 * AlertAsync, ConfirmAsync and ShowAsync instead return a task backed by a TaskCompletionSource,
 * which completes on whichever comes first: a button callback in DialogOptions, or a Close or
 * CloseWithResult call that finds the completion registered under the id. The service keeps no
 * list of open dialogs.
 */
using Microsoft.AspNetCore.Components;
using RalvoVio.UI.Enums;

namespace RalvoVio.UI.Services;

/// <summary>
/// Service for managing Dialog components programmatically.
/// </summary>
public class DialogService
{
    /// <summary>
    /// Raised synchronously with the new instance. With no subscriber nothing receives it, yet the
    /// id is still returned and an awaitable task stays pending.
    /// </summary>
    public event Action<DialogInstance>? OnShow;
    /// <summary>
    /// Carries the id to close, or Guid.Empty meaning all dialogs.
    /// </summary>
    public event Action<Guid>? OnClose;

    /// <summary>
    /// On this path no completion is registered, so Close only raises OnClose for the id.
    /// </summary>
    public Guid Show(DialogOptions options) => Show(options, null);

    /// <summary>
    /// An awaitable dialog's completion is registered before OnShow, so a handler that closes the
    /// dialog inside OnShow still completes it.
    /// </summary>
    private Guid Show(DialogOptions options, Action<object?>? complete)
    {
        var instance = new DialogInstance
        {
            Id = Guid.NewGuid(),
            Options = options
        };

        if (complete != null)
        {
            _awaitableDialogs[instance.Id] = complete;
        }

        OnShow?.Invoke(instance);
        return instance.Id;
    }

    /// <summary>
    /// When options are passed, Title and Content are written into the caller's object, so reusing
    /// that object carries these values into later dialogs.
    /// </summary>
    public Guid Show(string title, RenderFragment content, DialogOptions? options = null)
    {
        var opt = options ?? new DialogOptions();
        opt.Title = title;
        opt.Content = content;
        return Show(opt);
    }

    /// <summary>
    /// Works like the content overload but sets Message; a Content already on the passed options is
    /// kept alongside it.
    /// </summary>
    public Guid Show(string title, string message, DialogOptions? options = null)
    {
        var opt = options ?? new DialogOptions();
        opt.Title = title;
        opt.Message = message;
        return Show(opt);
    }

    /// <summary>
    /// onConfirm runs only from the confirm button, because OnCancel and OnClose stay null here.
    /// </summary>
    public Guid Alert(string title, string message, string confirmText = "OK", Action? onConfirm = null)
    {
        var options = new DialogOptions
        {
            Title = title,
            Message = message,
            ShowCancelButton = false,
            ConfirmText = confirmText,
            OnConfirm = onConfirm
        };

        return Show(options);
    }

    public Guid Confirm(string title, string message,
        Action? onConfirm = null, Action? onCancel = null,
        string confirmText = "Confirm", string cancelText = "Cancel",
        Color confirmColor = Color.Primary, Color cancelColor = Color.Default)
    {
        var options = new DialogOptions
        {
            Title = title,
            Message = message,
            ShowCancelButton = true,
            ConfirmText = confirmText,
            CancelText = cancelText,
            ConfirmColor = confirmColor,
            CancelColor = cancelColor,
            OnConfirm = onConfirm,
            OnCancel = onCancel
        };

        return Show(options);
    }

    /// <summary>
    /// Maps a dialog id to the completion of the task its caller awaits, given the close result
    /// (null when closed without one); Close and CloseAll complete and remove entries.
    /// </summary>
    private readonly Dictionary<Guid, Action<object?>> _awaitableDialogs = new();

    /// <summary>
    /// Confirming or dismissing both resolve Ok, while a Close without a DialogResult resolves
    /// Cancel. For example, Close(id) before any click gives Cancel, and Close(id, DialogResult.Ok)
    /// gives Ok.
    /// </summary>
    public Task<DialogResult> AlertAsync(string title, string message, string confirmText = "OK")
    {
        var tcs = new TaskCompletionSource<DialogResult>();

        var options = new DialogOptions
        {
            Title = title,
            Message = message,
            ShowCancelButton = false,
            ConfirmText = confirmText,
            OnConfirm = () => CompleteDialog(tcs, DialogResult.Ok),
            OnClose = () => CompleteDialog(tcs, DialogResult.Ok)
        };

        Show(options, result => CompleteDialog(tcs, result is DialogResult r ? r : DialogResult.Cancel));

        return tcs.Task;
    }

    /// <summary>
    /// Only the confirm button or Close(id, DialogResult.Ok) yields Ok; cancel, dismissal and
    /// Close(id) yield Cancel. Trace: Cancel is clicked and OnCancel completes the task with
    /// Cancel. A later Close(id) then passes null to the registered completion, which
    /// CompleteDialog ignores because the task is done.
    /// </summary>
    public Task<DialogResult> ConfirmAsync(string title, string message,
        string confirmText = "Conferma", string cancelText = "Annulla",
        Color confirmColor = Color.Primary, Color cancelColor = Color.Default)
    {
        var tcs = new TaskCompletionSource<DialogResult>();

        var options = new DialogOptions
        {
            Title = title,
            Message = message,
            ShowCancelButton = true,
            ConfirmText = confirmText,
            CancelText = cancelText,
            ConfirmColor = confirmColor,
            CancelColor = cancelColor,
            OnConfirm = () => CompleteDialog(tcs, DialogResult.Ok),
            OnCancel = () => CompleteDialog(tcs, DialogResult.Cancel),
            OnClose = () => CompleteDialog(tcs, DialogResult.Cancel)
        };

        Show(options, result => CompleteDialog(tcs, result is DialogResult r ? r : DialogResult.Cancel));

        return tcs.Task;
    }

    public Task<DialogResult<TResult>> ShowAsync<TResult>(DialogOptions options)
    {
        var tcs = new TaskCompletionSource<DialogResult<TResult>>();

        // The caller's callbacks are captured before they are overwritten, so each wrapper runs
        // the original first and then completes the task. The passed options object is mutated and
        // keeps the wrappers afterwards.
        var originalOnConfirm = options.OnConfirm;
        var originalOnCancel = options.OnCancel;
        var originalOnClose = options.OnClose;

        options.OnConfirm = () =>
        {
            originalOnConfirm?.Invoke();
            // The confirm button yields Success carrying default(TResult), such as 0 for int; a
            // chosen value arrives only through CloseWithResult.
            CompleteDialogWithValue(tcs, DialogResult<TResult>.Success(default!));
        };

        options.OnCancel = () =>
        {
            originalOnCancel?.Invoke();
            CompleteDialogWithValue(tcs, DialogResult<TResult>.Cancelled());
        };

        options.OnClose = () =>
        {
            originalOnClose?.Invoke();
            CompleteDialogWithValue(tcs, DialogResult<TResult>.Cancelled());
        };

        // Close and CloseWithResult complete the returned task: Success with a result of type
        // TResult, otherwise Cancelled.
        Show(options, result => CompleteDialogWithValue(tcs,
            result is TResult value ? DialogResult<TResult>.Success(value) : DialogResult<TResult>.Cancelled()));

        return tcs.Task;
    }

    /// <summary>
    /// Serves every completion path of AlertAsync and ConfirmAsync. The IsCompleted check makes the
    /// first path win and turns later ones into no-ops, where SetResult would otherwise throw on a
    /// finished task.
    /// </summary>
    private void CompleteDialog(TaskCompletionSource<DialogResult> tcs, DialogResult result)
    {
        if (!tcs.Task.IsCompleted)
        {
            tcs.SetResult(result);
        }
    }

    private void CompleteDialogWithValue<TResult>(TaskCompletionSource<DialogResult<TResult>> tcs, DialogResult<TResult> result)
    {
        if (!tcs.Task.IsCompleted)
        {
            tcs.SetResult(result);
        }
    }

    /// <summary>
    /// Overwrites any component type and parameters already on the options, then shows the dialog
    /// on the non-awaitable path.
    /// </summary>
    public Guid ShowCustom<TComponent>(Dictionary<string, object>? parameters = null, DialogOptions? options = null)
        where TComponent : IComponent
    {
        var opt = options ?? new DialogOptions();
        opt.ComponentType = typeof(TComponent);
        opt.ComponentParameters = parameters;
        return Show(opt);
    }

    public void Close(Guid id, object? result = null)
    {
        // Only awaitable dialogs have an entry; a pending one completes with result (Cancel when
        // there is none) and is removed.
        if (_awaitableDialogs.Remove(id, out var complete))
        {
            complete(result);
        }

        // Raised for every id, whether awaitable, plain or unknown, since no record of open
        // dialogs is kept.
        OnClose?.Invoke(id);
    }

    /// <summary>
    /// The result is boxed into Close, and ShowAsync's completion gives Success only when the boxed
    /// value is a TResult. For example, CloseWithResult(id, 42) gives Success(42) on
    /// ShowAsync&lt;int&gt; but Cancelled on ShowAsync&lt;string&gt;.
    /// </summary>
    public void CloseWithResult<TResult>(Guid id, TResult result) => Close(id, result);

    public void CloseAll()
    {
        // Guid.Empty signals listeners to close every dialog; pending awaiters then resolve as
        // Cancel, so a dialog their continuations open is not closed with the rest.
        var pending = _awaitableDialogs.Values.ToList();
        _awaitableDialogs.Clear();

        OnClose?.Invoke(Guid.Empty);

        foreach (var complete in pending)
        {
            complete(null);
        }
    }
}

/// <summary>
/// OnShow hands this to listeners: the id that Close expects, plus the options as passed. Result is
/// not assigned in this service.
/// </summary>
public class DialogInstance
{
    public Guid Id { get; set; }
    public required DialogOptions Options { get; set; }
    public object? Result { get; set; }
}

/// <summary>
/// Status reuses the DialogResult values, so IsConfirmed and IsCancelled are checks on it; Value
/// stays default when cancelled.
/// </summary>
public class DialogResult<T>
{
    public DialogResult Status { get; set; }
    public T? Value { get; set; }
    public bool IsConfirmed => Status == DialogResult.Ok;
    public bool IsCancelled => Status == DialogResult.Cancel;

    public static DialogResult<T> Success(T value) => new() { Status = DialogResult.Ok, Value = value };
    public static DialogResult<T> Cancelled() => new() { Status = DialogResult.Cancel, Value = default };
}

/// <summary>
/// Sent unchanged inside DialogInstance. The body comes from Title, Message and Content, or from
/// ComponentType with ComponentParameters. The three Action callbacks are what the Async methods
/// wrap to complete their tasks.
/// </summary>
public class DialogOptions
{
    public string? Title { get; set; }
    public string? Message { get; set; }
    public RenderFragment? Content { get; set; }
    public RenderFragment? Header { get; set; }
    public RenderFragment? Footer { get; set; }

    public Type? ComponentType { get; set; }
    public Dictionary<string, object>? ComponentParameters { get; set; }

    public DialogSize Size { get; set; } = DialogSize.Md;
    public DialogPosition Position { get; set; }
    public DialogAnimation Animation { get; set; } = DialogAnimation.Scale;
    public RalvoVio.UI.Enums.Color Color { get; set; }
    public Rounded Rounded { get; set; } = Rounded.Lg;
    public Shadow Shadow { get; set; } = Shadow.Xl;

    public bool CloseOnBackdropClick { get; set; } = true;
    public bool CloseOnEscape { get; set; } = true;
    public bool ShowCloseButton { get; set; } = true;
    public bool ShowBackdrop { get; set; } = true;
    public bool BlurBackdrop { get; set; } = true;

    public bool ShowCancelButton { get; set; } = true;
    public string ConfirmText { get; set; } = "Confirm";
    public string CancelText { get; set; } = "Cancel";
    public RalvoVio.UI.Enums.Color ConfirmColor { get; set; } = RalvoVio.UI.Enums.Color.Primary;
    public RalvoVio.UI.Enums.Color CancelColor { get; set; }

    public Action? OnConfirm { get; set; }
    public Action? OnCancel { get; set; }
    public Action? OnClose { get; set; }
}
