/*
 * Base for single-value picker inputs: it opens and closes a popup and keeps a script listener
 * that closes it when the user clicks outside. On open it loads the dropdown.js module once, asks
 * it for the popup position, registers a click-outside listener that calls back through a .NET
 * object reference, and then raises OnOpen. On close it removes that listener and raises OnClose.
 * The listener step needs the module that the position step loads, so opening must position before
 * it registers the listener. DisplayText shows either the external Text or the formatted bound
 * value. DisposeAsync removes any listener and releases the reference and the module.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Constants;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace RalvoVio.UI.Components.Picker;

public abstract class PickerBase<T> : InputComponentBase<T>, IAsyncDisposable
{
    /// <summary>
    /// Imported only in CalculatePopupPositionAsync and reused on later opens. While it is null, no
    /// click-outside listener can be registered.
    /// </summary>
    private IJSObjectReference? _jsModule;
    /// <summary>
    /// Holds the id returned by the script. A non-empty id means a listener is currently
    /// registered, and removing the listener resets it to null.
    /// </summary>
    private string? _clickOutsideListenerId;
    /// <summary>
    /// Created on the first successful listener setup and reused on every later open. It is
    /// disposed only in DisposeAsync.
    /// </summary>
    private DotNetObjectReference<PickerBase<T>>? _dotNetReference;
    private bool _hasRendered = false;
    
    #region Virtual Methods

    /// <summary>
    /// DisplayText calls this only when CurrentValue is non-null and Text is empty.
    /// </summary>
    protected abstract string FormatValue(T value);

    #endregion
    
    #region Parameters

    [Parameter]
    public Size Size { get; set; } = Size.Md;

    [Parameter]
    public Variant Variant { get; set; }

    [Parameter]
    public Rounded Rounded { get; set; } = Rounded.Md;

    [Parameter]
    public Shadow? Shadow { get; set; }

    [Parameter]
    public string? PopupWidth { get; set; }

    [Parameter]
    public string? PopupMinWidth { get; set; }

    [Parameter]
    public string? PopupMaxWidth { get; set; }

    [Parameter]
    public bool Clearable { get; set; } = true;

    [Parameter]
    public string? IconStart { get; set; }

    [Parameter]
    public string? IconEnd { get; set; }

    [Parameter]
    public RenderFragment? IconStartFragment { get; set; }

    [Parameter]
    public IconName? IconStartName { get; set; }

    [Parameter]
    public RenderFragment? IconEndFragment { get; set; }

    [Parameter]
    public IconName? IconEndName { get; set; }

    [Parameter]
    public EventCallback OnOpen { get; set; }

    [Parameter]
    public EventCallback OnClose { get; set; }

    [Parameter]
    public EventCallback OnClear { get; set; }

    [Parameter]
    public string? Text { get; set; }

    [Parameter]
    public string Format { get; set; } = string.Empty;

    #endregion

    #region Injected Services

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = default!;

    #endregion

    #region Protected Properties

    /// <summary>
    /// Controls the "hidden" class and the inline popup style, and decides whether open, close and
    /// click-outside do anything.
    /// </summary>
    protected bool IsOpen { get; set; } = false;
    protected string? InputRef { get; set; }
    protected ElementReference ContainerRef { get; set; }
    /// <summary>
    /// Set from the script on each open, and set back to 0 when the position call fails.
    /// </summary>
    protected double PopupTop { get; set; } = 0;
    protected double PopupLeft { get; set; } = 0;

    /// <summary>
    /// Indica se o campo está em modo DisplayOnly (exibe texto fornecido externamente)
    /// </summary>
    protected bool IsDisplayOnly => !string.IsNullOrEmpty(Text);

    /// <summary>
    /// Texto que será exibido no campo. Se Text foi fornecido, usa ele diretamente.
    /// Caso contrário, obtém do valor atual usando FormatValue().
    /// </summary>
    protected string DisplayText
    {
        // Text takes priority only when it is not empty (IsDisplayOnly); an empty Text shows the
        // bound value, and the picker still opens and clears.
        get
        {
            // Se Text foi fornecido externamente, usa diretamente (DisplayOnly)
            if (!string.IsNullOrEmpty(Text))
                return Text;

            // Caso contrário, obtém do valor atual
            if (CurrentValue is null)
                return string.Empty;

            // For example, Text = "" with CurrentValue null gives "", and Text = "" with a value
            // set gives FormatValue(value).
            return FormatValue(CurrentValue);
        }
    }

    #endregion

    #region Computed Classes

    protected string ComputedInputClass
    {
        get
        {
            // A null Shadow becomes the enum's default value through GetValueOrDefault, so the
            // lookup still uses a key. "cursor-pointer" below is added under the same conditions
            // that let ToggleDropdownAsync open the popup.
            var builder = new CssBuilder()
                .AddClass("w-full outline-none transition-all duration-150")
                .AddClass(InputStyling.SizeClasses.GetValueOrDefault(Size))
                .AddClass(InputStyling.VariantClasses.GetValueOrDefault(Variant))
                .AddClass(InputStyling.RoundedClasses.GetValueOrDefault(Rounded))
                .AddClass(InputStyling.ShadowClasses.GetValueOrDefault(Shadow.GetValueOrDefault()))

                // Focus states
                .AddClass("focus:ring-2 focus:ring-primary-100 focus:border-primary-500 " +
                          "dark:focus:ring-primary-900 dark:focus:border-primary-400")

                // Disabled states
                .AddClass("disabled:bg-neutral-50 disabled:text-neutral-500 disabled:cursor-not-allowed " +
                          "disabled:opacity-60 dark:disabled:bg-neutral-800 dark:disabled:text-neutral-600",
                    Disabled)

                // Read-only states  
                .AddClass("cursor-pointer",
                    !ReadOnly && !Disabled && !IsDisplayOnly);

            // Validation border classes via helper
            if (ShowValidation)
            {
                builder.AddClass(GetValidationBorderClasses());
            }

            // Allow user override for input element
            builder.AddClass(InputClass);

            return builder.Build();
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
            // When closed, the popup stays in the markup and is hidden by the "hidden" class.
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
            // The width parameters apply only while the popup is open. For example, PopupWidth
            // "20rem" with PopupMaxWidth "90vw" gives "width: 20rem; max-width: 90vw".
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

    #endregion

    #region Protected Methods

    /// <summary>
    /// IsOpen is flipped before any await, so a close that runs during the script calls sees the
    /// new state. Opening positions the popup first because that step loads the module the listener
    /// needs.
    /// </summary>
    protected virtual async Task ToggleDropdownAsync()
    {
        if (Disabled || ReadOnly || IsDisplayOnly)
            return;

        IsOpen = !IsOpen;

        if (IsOpen)
        {
            // Calculate position using JS module
            await CalculatePopupPositionAsync();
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
        // Returning when already open keeps repeated focus events from registering a second
        // listener or raising OnOpen again.
        if (Disabled || ReadOnly || IsDisplayOnly || IsOpen)
            return;

        IsOpen = true;
        await CalculatePopupPositionAsync();
        await SetupClickOutsideListenerAsync();
        await OnOpen.InvokeAsync();
        StateHasChanged();
    }

    private async Task CalculatePopupPositionAsync()
    {
        try
        {
            // Ensure JS module is loaded
            if (_jsModule == null)
            {
                // Imports the module as a static asset served under the library's _content path.
                _jsModule = await JSRuntime.InvokeAsync<IJSObjectReference>(
                    "import", "./_content/RalvoVio.UI/dropdown.js");
            }

            // Only Top and Left are copied from the returned position.
            var position = await _jsModule.InvokeAsync<PickerPosition>(
                "calculatePickerPosition", ContainerRef);
            PopupTop = position.Top;
            PopupLeft = position.Left;
        }
        catch (Exception)
        {
            // Any failure, including a failed import, leaves the popup at 0,0. If the module never
            // loaded, the listener setup that follows returns early, so that open has no
            // click-outside closing.
            PopupTop = 0;
            PopupLeft = 0;
        }
    }

    protected virtual async Task CloseDropdownAsync()
    {
        // This guard makes closing idempotent, so OnClose is raised only when the popup really
        // goes from open to closed.
        if (!IsOpen)
            return;

        IsOpen = false;
        await RemoveClickOutsideListenerAsync();
        await OnClose.InvokeAsync();
        StateHasChanged();
    }

    protected virtual async Task ClearValueAsync()
    {
        if (Disabled || ReadOnly || IsDisplayOnly)
            return;

        // Passes default(T), which is null for a reference or nullable T and zero-like for a value
        // type such as int. OnClear is then raised, and the popup closes last.
        await HandleValueChangeAsync(default!);
        await OnClear.InvokeAsync();
        await CloseDropdownAsync();
    }

    protected virtual async Task HandleInputFocusAsync(FocusEventArgs args)
    {
        // The popup is opened before OnFocus is raised. Focusing while already open only raises
        // OnFocus.
        await OpenDropdownAsync();
        await OnFocus.InvokeAsync(args);
    }

    protected virtual async Task HandleInputBlurAsync(FocusEventArgs args)
    {
        // Don't close immediately on blur to allow dropdown clicks
        await CommitInputTextAsync();
        // CommitInputTextAsync runs first, so OnBlur handlers see the committed value.
        await OnBlur.InvokeAsync(args);
    }

    /// <summary>
    /// Applies the text typed in the input, before OnBlur; pickers with an editable input override it.
    /// </summary>
    protected virtual Task CommitInputTextAsync() => Task.CompletedTask;

    private async Task SetupClickOutsideListenerAsync()
    {
        try
        {
            if (_jsModule == null)
                return;

            _dotNetReference ??= DotNetObjectReference.Create(this);
            // The string "OnClickOutside" must match the name of the [JSInvokable] method below.
            // Renaming that method would stop outside clicks from closing the popup.
            _clickOutsideListenerId = await _jsModule.InvokeAsync<string>(
                "addClickOutsideListener", ContainerRef, _dotNetReference, "OnClickOutside");
            // A close that ran during the open's script calls found no id to remove.
            if (!IsOpen)
                await RemoveClickOutsideListenerAsync();
        }
        catch (Exception ex)
        {
            // Failures are only logged to the console, and the popup stays open without
            // outside-click closing.
            Console.WriteLine($"Error setting up click outside listener: {ex.Message}");
        }
    }

    private async Task RemoveClickOutsideListenerAsync()
    {
        try
        {
            if (_jsModule != null && !string.IsNullOrEmpty(_clickOutsideListenerId))
            {
                await _jsModule.InvokeVoidAsync("removeClickOutsideListener", _clickOutsideListenerId);
                // The id is cleared only after the script call succeeds. If the call throws, the
                // id is kept and a later remove tries again.
                _clickOutsideListenerId = null;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error removing click outside listener: {ex.Message}");
        }
    }

    /// <summary>
    /// Called by the script listener. It does the same work as CloseDropdownAsync and skips
    /// everything when the popup is already closed.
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

    public override async Task SetParametersAsync(ParameterView parameters)
    {
        await base.SetParametersAsync(parameters);
    }

    #endregion

    #region IAsyncDisposable

    /// <summary>
    /// The listener is removed while the module is still available. The reference is disposed next
    /// so the script can no longer call back, and the module is released last. Errors in the
    /// listener removal are already caught inside it.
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

/// <summary>
/// Modelo para posição do popup de pickers (Date, Time, etc).
/// </summary>
internal class PickerPosition
{
    /// <summary>
    /// Filled from the object returned by calculatePickerPosition.
    /// </summary>
    public double Top { get; set; }
    public double Left { get; set; }
    public double Width { get; set; }
}
