using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Constants;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Web;

namespace RalvoVio.UI.Components.Picker;

/// <summary>
/// Base class for range picker components with common dropdown functionality.
/// </summary>
public abstract class RangePickerBase<TValue> : RalvoVio.UI.Components.Base.ComponentBase, IAsyncDisposable
    where TValue : struct, IComparable<TValue>
{
    /// <summary>
    /// Loaded lazily on the first open attempt; the outside-click listener depends on it being
    /// loaded.
    /// </summary>
    private IJSObjectReference? _jsModule;
    private string? _clickOutsideListenerId;
    private DotNetObjectReference<RangePickerBase<TValue>>? _dotNetReference;
    private bool _hasRendered = false;

    #region Abstract Methods

    /// <summary>
    /// Format the range nicely for display.
    /// </summary>
    protected abstract string FormatRange();

    /// <summary>
    /// Format a single value for display.
    /// </summary>
    protected abstract string FormatValue(TValue? value);

    #endregion

    #region Parameters

    /// <summary>
    /// Start of the range selected by the user.
    /// </summary>
    [Parameter]
    public TValue? Start { get; set; }

    /// <summary>
    /// Called when the Start value changes.
    /// </summary>
    [Parameter]
    public EventCallback<TValue?> StartChanged { get; set; }

    /// <summary>
    /// End of the range selected by the user.
    /// </summary>
    [Parameter]
    public TValue? End { get; set; }

    /// <summary>
    /// Called when the End value changes.
    /// </summary>
    [Parameter]
    public EventCallback<TValue?> EndChanged { get; set; }

    /// <summary>
    /// Visual style variant of the input.
    /// </summary>
    [Parameter]
    public Variant Variant { get; set; }

    /// <summary>
    /// Size variant of the input.
    /// </summary>
    [Parameter]
    public Size Size { get; set; } = Size.Md;

    /// <summary>
    /// Shadow intensity of the input.
    /// </summary>
    [Parameter]
    public Shadow? Shadow { get; set; }

    /// <summary>
    /// Border radius of the input.
    /// </summary>
    [Parameter]
    public Rounded Rounded { get; set; } = Rounded.Md;

    /// <summary>
    /// Width of the input container.
    /// </summary>
    [Parameter]
    public string? Width { get; set; }

    /// <summary>
    /// Width of the dropdown popup.
    /// </summary>
    [Parameter]
    public string? PopupWidth { get; set; }

    /// <summary>
    /// Minimum width of the dropdown popup.
    /// </summary>
    [Parameter]
    public string? PopupMinWidth { get; set; }

    /// <summary>
    /// Maximum width of the dropdown popup.
    /// </summary>
    [Parameter]
    public string? PopupMaxWidth { get; set; }

    /// <summary>
    /// Icon displayed at the start.
    /// </summary>
    [Parameter]
    public string? IconStart { get; set; }

    /// <summary>
    /// Icon displayed at the end.
    /// </summary>
    [Parameter]
    public string? IconEnd { get; set; }

    /// <summary>
    /// Custom icon fragment displayed at the start.
    /// </summary>
    [Parameter]
    public RenderFragment? IconStartFragment { get; set; }

    /// <summary>
    /// Named icon displayed at the start.
    /// </summary>
    [Parameter]
    public IconName? IconStartName { get; set; }

    /// <summary>
    /// Custom icon fragment displayed at the end.
    /// </summary>
    [Parameter]
    public RenderFragment? IconEndFragment { get; set; }

    /// <summary>
    /// Named icon displayed at the end.
    /// </summary>
    [Parameter]
    public IconName? IconEndName { get; set; }

    /// <summary>
    /// Label displayed above the input.
    /// </summary>
    [Parameter]
    public string? Label { get; set; }

    /// <summary>
    /// Placeholder text displayed when empty.
    /// </summary>
    [Parameter]
    public string? Placeholder { get; set; }

    /// <summary>
    /// Helper text displayed below the input.
    /// </summary>
    [Parameter]
    public string? HelperText { get; set; }

    /// <summary>
    /// Show clear button when input has value.
    /// </summary>
    [Parameter]
    public bool Clearable { get; set; } = true;

    /// <summary>
    /// Mark the input as required.
    /// </summary>
    [Parameter]
    public bool Required { get; set; } = false;

    /// <summary>
    /// Format used to display values.
    /// </summary>
    [Parameter]
    public string Format { get; set; } = string.Empty;

    /// <summary>
    /// Additional CSS classes to apply to the input.
    /// </summary>
    [Parameter]
    public string? InputClass { get; set; }

    /// <summary>
    /// Called when the picker dropdown is opened.
    /// </summary>
    [Parameter]
    public EventCallback OnOpen { get; set; }

    /// <summary>
    /// Called when the picker dropdown is closed.
    /// </summary>
    [Parameter]
    public EventCallback OnClose { get; set; }

    /// <summary>
    /// Called when the selection is cleared.
    /// </summary>
    [Parameter]
    public EventCallback OnClear { get; set; }

    /// <summary>
    /// Called when range values change.
    /// </summary>
    [Parameter]
    public EventCallback<(TValue? Start, TValue? End)> OnRangeChange { get; set; }

    #endregion

    #region Injected Services

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = default!;

    #endregion

    #region Protected Properties

    protected bool IsOpen { get; set; } = false;
    /// <summary>
    /// A new id per instance, e.g. "picker-" followed by 32 hex digits, so several pickers on one
    /// page keep distinct element ids.
    /// </summary>
    protected string InputId { get; set; } = $"picker-{Guid.NewGuid():N}";
    protected ElementReference ContainerRef { get; set; }

    #endregion

    #region Computed Classes

    protected string ComputedInputClass
    {
        get
        {
            var css = new CssBuilder()
                .AddClass("w-full outline-none transition-all duration-150")
                .AddClass(InputStyling.SizeClasses.GetValueOrDefault(Size))
                .AddClass(InputStyling.VariantClasses.GetValueOrDefault(Variant))
                .AddClass(InputStyling.RoundedClasses.GetValueOrDefault(Rounded))
                .AddClass(InputStyling.ShadowClasses.GetValueOrDefault(Shadow.GetValueOrDefault()))
                
                // Focus states
                .AddClass("focus:ring-1 focus:ring-primary-500 focus:border-primary-500 " +
                         "dark:focus:ring-primary-400 dark:focus:border-primary-400")
                         
                // Disabled states
                .AddClass("disabled:bg-neutral-100 disabled:cursor-not-allowed disabled:opacity-50 " +
                         "dark:disabled:bg-neutral-800 dark:disabled:text-neutral-500", Disabled)
                         
                // Read-only states  
                .AddClass("cursor-pointer", !ReadOnly && !Disabled)
                .AddClass(InputClass);

            return css.Build();
        }
    }

    protected string ComputedContainerClass
    {
        get
        {
            var builder = new CssBuilder()
                .AddClass("relative")
                .AddClass(Width)
                .AddClass(Class);
            
            return builder.Build();
        }
    }

    protected string ComputedDropdownClass
    {
        get
        {
            var builder = new CssBuilder("absolute z-50 top-full left-0 mt-1")
                .AddClass("bg-white dark:bg-neutral-800 border border-neutral-200 dark:border-neutral-700 " +
                         "rounded-lg shadow-lg dark:shadow-2xl")
                .AddClass("hidden", !IsOpen)
                .AddClass("w-full"); // Default width, can be overridden by style

            return builder.Build();
        }
    }

    protected string ComputedDropdownStyle
    {
        get
        {
            if (!IsOpen)
                return string.Empty;

            var styles = new List<string>();

            if (!string.IsNullOrWhiteSpace(PopupWidth))
                styles.Add($"width: {PopupWidth}");

            if (!string.IsNullOrWhiteSpace(PopupMinWidth))
                styles.Add($"min-width: {PopupMinWidth}");

            if (!string.IsNullOrWhiteSpace(PopupMaxWidth))
                styles.Add($"max-width: {PopupMaxWidth}");

            return string.Join("; ", styles);
        }
    }

    protected string ComputedLabelClass
    {
        get
        {
            var builder = new CssBuilder("block text-sm font-medium text-neutral-700 dark:text-neutral-300 mb-1");
            return builder.Build();
        }
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// IsOpen flips before the awaits; the module load must come before listener setup or the first
    /// open has no listener.
    /// </summary>
    protected virtual async Task ToggleDropdownAsync()
    {
        if (Disabled || ReadOnly)
            return;

        IsOpen = !IsOpen;

        if (IsOpen)
        {
            await LoadJsModuleAsync();
            await SetupClickOutsideListenerAsync();
            await OnOpen.InvokeAsync();
        }
        else
        {
            await RemoveClickOutsideListenerAsync();
            await OnClose.InvokeAsync();
        }

        StateHasChanged();
    }

    protected virtual async Task OpenDropdownAsync()
    {
        if (Disabled || ReadOnly || IsOpen)
            return;

        IsOpen = true;
        await LoadJsModuleAsync();
        await SetupClickOutsideListenerAsync();
        await OnOpen.InvokeAsync();
        StateHasChanged();
    }

    /// <summary>
    /// Only loads the module; no position is computed. A failed import is ignored and leaves
    /// outside-click closing off.
    /// </summary>
    private async Task LoadJsModuleAsync()
    {
        try
        {
            if (_jsModule == null)
            {
                _jsModule = await JSRuntime.InvokeAsync<IJSObjectReference>(
                    "import", "./_content/RalvoVio.UI/dropdown.js");
            }
        }
        catch (Exception)
        {
            // Ignore errors
        }
    }

    protected virtual async Task CloseDropdownAsync()
    {
        if (!IsOpen)
            return;

        IsOpen = false;
        await RemoveClickOutsideListenerAsync();
        await OnClose.InvokeAsync();
        StateHasChanged();
    }

    /// <summary>
    /// Sets both ends to null, raises OnClear, then closes.
    /// </summary>
    protected virtual async Task ClearRangeAsync()
    {
        if (Disabled || ReadOnly)
            return;

        await UpdateRangeAsync(null, null);
        await OnClear.InvokeAsync();
        await CloseDropdownAsync();
    }

    /// <summary>
    /// Keeps start at or before end by swapping, e.g. start 10 and end 3 become start 3 and end 10.
    /// A single missing end is passed through as it is.
    /// </summary>
    protected virtual async Task UpdateRangeAsync(TValue? start, TValue? end)
    {
        // Disabled or read-only pickers ignore changes, as the single pickers do.
        if (Disabled || ReadOnly)
            return;

        // Ensure start <= end
        if (start.HasValue && end.HasValue)
        {
            if (start.Value.CompareTo(end.Value) > 0)
            {
                (start, end) = (end, start);
            }
        }

        // With a bound parent the new value goes through the callback; otherwise it is written
        // locally so unbound use still updates.
        if (StartChanged.HasDelegate)
        {
            await StartChanged.InvokeAsync(start);
        }
        else
        {
            Start = start;
        }

        if (EndChanged.HasDelegate)
        {
            await EndChanged.InvokeAsync(end);
        }
        else
        {
            End = end;
        }

        // Raised after both ends are updated and with the swapped, ordered pair.
        await OnRangeChange.InvokeAsync((start, end));

        StateHasChanged();
    }

    protected virtual async Task HandleInputFocusAsync(FocusEventArgs args)
    {
        await OpenDropdownAsync();
        await OnFocus.InvokeAsync(args);
    }

    /// <summary>
    /// Only applies the typed text and raises OnBlur, so blur never closes the popup; outside clicks handle closing.
    /// </summary>
    protected virtual async Task HandleInputBlurAsync(FocusEventArgs args)
    {
        await CommitInputTextAsync();
        await OnBlur.InvokeAsync(args);
    }

    /// <summary>
    /// Applies the text typed in the input; pickers with an editable input override it.
    /// </summary>
    protected virtual Task CommitInputTextAsync() => Task.CompletedTask;

    private async Task SetupClickOutsideListenerAsync()
    {
        try
        {
            if (_jsModule == null)
                return;

            // One reference is reused for all listeners and disposed only on disposal.
            _dotNetReference ??= DotNetObjectReference.Create(this);
            _clickOutsideListenerId = await _jsModule.InvokeAsync<string>(
                "addClickOutsideListener", ContainerRef, _dotNetReference, "OnClickOutside");
            // A close that ran during the open's script calls found no id to remove.
            if (!IsOpen)
                await RemoveClickOutsideListenerAsync();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error setting up click outside listener: {ex.Message}");
        }
    }

    private async Task RemoveClickOutsideListenerAsync()
    {
        try
        {
            // The id is cleared only on success, so a failed removal can be retried by a later
            // close.
            if (_jsModule != null && !string.IsNullOrEmpty(_clickOutsideListenerId))
            {
                await _jsModule.InvokeVoidAsync("removeClickOutsideListener", _clickOutsideListenerId);
                _clickOutsideListenerId = null;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error removing click outside listener: {ex.Message}");
        }
    }

    /// <summary>
    /// Browser script calls this by the name given at registration; it closes only when open so a
    /// late call after closing does nothing.
    /// </summary>
    [JSInvokable]
    public async Task OnClickOutside()
    {
        if (IsOpen)
        {
            IsOpen = false;
            await RemoveClickOutsideListenerAsync();
            await OnClose.InvokeAsync();
            StateHasChanged();
        }
    }

    #endregion

    #region Lifecycle Methods

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender && !_hasRendered)
        {
            _hasRendered = true;
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    #endregion

    #region IAsyncDisposable

    /// <summary>
    /// Listener removal comes before disposing the reference so script never calls into a disposed
    /// object; module disposal errors are swallowed.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        await RemoveClickOutsideListenerAsync();
        _dotNetReference?.Dispose();
        
        try
        {
            if (_jsModule != null)
            {
                await _jsModule.DisposeAsync();
            }
        }
        catch
        {
            // Ignore disposal errors
        }
    }

    #endregion
}
