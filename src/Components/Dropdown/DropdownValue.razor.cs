using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Components.Icon;
using RalvoVio.UI.Constants;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace RalvoVio.UI.Components.Dropdown;

/// <summary>
/// A flexible dropdown component that binds to a specific value property (TValue) 
/// from selected objects (TItem). Ideal for forms where you need to bind a single 
/// value (e.g., string TeamId, int UserId) rather than the entire object.
/// </summary>
/// <typeparam name="TItem">The type of items in the dropdown list</typeparam>
/// <typeparam name="TValue">The type of the value to bind (e.g., string, int, Guid)</typeparam>
/// <example>
/// <code>
/// &lt;DropdownValue TItem="UserDto" TValue="string" @bind-Value="@model.TeamId"
///               Items="@users"
///               ValueSelector="@(u => u.TeamId)"
///               TextSelector="@(u => u.FullName)" /&gt;
/// </code>
/// </example>
public class DropdownValue<TItem, TValue> : InputComponentBase<TValue>, IAsyncDisposable
{
    [Parameter, EditorRequired] public List<TItem> Items { get; set; } = new();

    /// <summary>
    /// Event callback fired when an item is clicked.
    /// </summary>
    [Parameter] public EventCallback<TItem> OnItemClick { get; set; }

    /// <summary>
    /// Function to extract the value from an item (required).
    /// Example: u => u.Id or u => u.TeamId
    /// </summary>
    [Parameter, EditorRequired] public Func<TItem, TValue> ValueSelector { get; set; } = null!;

    /// <summary>
    /// Function to extract display text from an item.
    /// If null, uses ToString().
    /// </summary>
    [Parameter] public Func<TItem, string>? TextSelector { get; set; }

    /// <summary>
    /// Function to extract an icon from an item, shown as text content.
    /// </summary>
    [Parameter] public Func<TItem, string>? IconSelector { get; set; }
    
    /// <summary>
    /// Function to extract icon fragment from an item (allows custom icon content).
    /// Takes priority over IconSelector if both are provided.
    /// </summary>
    [Parameter] public Func<TItem, RenderFragment?>? IconFragmentSelector { get; set; }

    /// <summary>
    /// Function to extract custom template from an item.
    /// </summary>
    [Parameter] public Func<TItem, RenderFragment?>? TemplateSelector { get; set; }

    /// <summary>
    /// Function to determine if an item is disabled.
    /// </summary>
    [Parameter] public Func<TItem, bool>? DisabledSelector { get; set; }

    /// <summary>
    /// Function to determine if an item is a divider.
    /// </summary>
    [Parameter] public Func<TItem, bool>? IsDividerSelector { get; set; }

    /// <summary>
    /// Function to determine if an item is a header.
    /// </summary>
    [Parameter] public Func<TItem, bool>? IsHeaderSelector { get; set; }

    /// <summary>
    /// Function to get custom CSS classes for an item.
    /// </summary>
    [Parameter] public Func<TItem, string>? ItemClassSelector { get; set; }

    /// <summary>
    /// Text to display statically. Makes the trigger non-interactive and gives it a "select-like" appearance.
    /// If set, Value and placeholder are ignored and this text is always displayed.
    /// </summary>
    [Parameter] public string? Text { get; set; }

    /// <summary>
    /// Text to display on trigger (placeholder). If neither Text nor TriggerContent is provided, defaults to "Seleziona".
    /// </summary>
    [Parameter] public string? TriggerText { get; set; }

    /// <summary>
    /// Font weight for the label text.
    /// </summary>
    [Parameter] public FontWeight? LabelFontWeight { get; set; }

    /// <summary>
    /// Text transform for the label text.
    /// </summary>
    [Parameter] public TextTransform LabelTextTransform { get; set; }

    /// <summary>
    /// Content of the dropdown trigger. If null, displays display text with layout.
    /// </summary>
    [Parameter] public RenderFragment? TriggerContent { get; set; }
    
    /// <summary>
    /// Custom template for selected item display in trigger.
    /// </summary>
    [Parameter] public RenderFragment<TItem?>? SelectedItemTemplate { get; set; }

    /// <summary>
    /// Fragment to inject in the menu.
    /// </summary>
    [Parameter] public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// The visual variant to use.
    /// </summary>
    [Parameter] public Variant Variant { get; set; }

    /// <summary>
    /// Shadow intensity to apply to the dropdown trigger.
    /// </summary>
    [Parameter] public Shadow? Shadow { get; set; }

    /// <summary>
    /// The placement of the dropdown menu.
    /// </summary>
    [Parameter] public DropdownPlacement Placement { get; set; }

    /// <summary>
    /// The size of the dropdown (Sm, Md, Lg).
    /// </summary>
    [Parameter] public Size Size { get; set; } = Size.Md;

    /// <summary>
    /// The border radius of the dropdown (trigger and menu).
    /// </summary>
    [Parameter] public Rounded Rounded { get; set; } = Rounded.Md;

    /// <summary>
    /// The width of the dropdown menu. If set, gives the menu a fixed width. 
    /// Overrides the menu's natural width (which adapts to content).
    /// </summary>
    [Parameter] public string? MenuWidth { get; set; }

    /// <summary>
    /// The minimum width of the dropdown menu.
    /// Defaults to "200px" for backward compatibility.
    /// </summary>
    [Parameter] public string? MenuMinWidth { get; set; } = "200px";

    /// <summary>
    /// The maximum width of the dropdown menu.
    /// </summary>
    [Parameter] public string? MenuMaxWidth { get; set; }

    /// <summary>
    /// Callback fired when the dropdown is opened.
    /// </summary>
    [Parameter] public EventCallback OnOpen { get; set; }

    /// <summary>
    /// Callback fired when the dropdown is closed.
    /// </summary>
    [Parameter] public EventCallback OnClose { get; set; }

    /// <summary>
    /// Whether to close the dropdown when an item is clicked.
    /// </summary>
    [Parameter] public bool CloseOnItemClick { get; set; } = true;

    /// <summary>
    /// Maximum number of visible items before scroll.
    /// </summary>
    [Parameter] public int MaxVisibleItems { get; set; } = 5;

    /// <summary>
    /// Whether to include an integrated search field at the top of the menu for real-time filtering.
    /// </summary>
    [Parameter] public bool Searchable { get; set; } = false;

    /// <summary>
    /// Placeholder text for the search field when Searchable is enabled.
    /// </summary>
    [Parameter] public string SearchPlaceholder { get; set; } = "Cerca...";
    
    [Inject] private IJSRuntime JSRuntime { get; set; } = null!;

    // Internal state
    private bool IsOpen { get; set; } = false;
    private double MenuTop { get; set; }
    private double MenuLeft { get; set; }
    private string _searchText = string.Empty;
    private ElementReference _searchInputRef;
    private IJSObjectReference? _jsModule;
    private string? _clickOutsideListenerId;
    private DotNetObjectReference<DropdownValue<TItem, TValue>>? _dotNetReference;
    private bool _hasRendered = false;
    private ElementReference _triggerRef;
    private ElementReference _dropdownRef;
    private double _triggerWidthFromJs { get; set; }

    // Selected item (found by CurrentValue)
    private TItem? SelectedItem
    {
        get
        {
            // On duplicate values the first matching item wins. Matching uses TValue's default
            // equality, so a value that is missing from Items yields default and the trigger falls
            // back to placeholder text.
            if (CurrentValue == null || ValueSelector == null || Items == null) return default;
            return Items.FirstOrDefault(item => 
                EqualityComparer<TValue>.Default.Equals(ValueSelector(item), CurrentValue));
        }
    }

    // Filtered items (with search)
    protected IEnumerable<TItem> FilteredItems
    {
        get
        {
            // Filtering applies only when Searchable is set and the text is not blank. The match
            // is a case-insensitive ordinal substring test on the display text; for example "an"
            // keeps "Anna" and "Stefano". Headers and dividers are filtered by their text like any
            // other item.
            if (!Searchable || string.IsNullOrWhiteSpace(_searchText))
                return Items ?? Enumerable.Empty<TItem>();

            return Items?.Where(item => 
                GetItemText(item).Contains(_searchText, StringComparison.OrdinalIgnoreCase))
                ?? Enumerable.Empty<TItem>();
        }
    }

    // Computed properties for display
    protected bool IsDisplayOnly => !string.IsNullOrEmpty(Text);
    
    protected string DisplayText
    {
        get
        {
            if (!string.IsNullOrEmpty(Text))
                return Text;
            
            var selectedItem = SelectedItem;
            if (selectedItem != null)
                return GetItemText(selectedItem);
            
            return TriggerText ?? Placeholder ?? "Seleziona";
        }
    }
    
    // Computed CSS properties
    protected string ComputedContainerClass => new CssBuilder()
        .AddClass("relative")
        .AddClass(Width, !string.IsNullOrEmpty(Width))
        .AddClass("w-full", string.IsNullOrEmpty(Width))
        .AddClass(Class)
        .Build();

    protected string ComputedChevronClass => new CssBuilder()
        .AddClass("w-4 h-4")
        .AddClass("transition-transform duration-150")
        .AddClass("rotate-180", IsOpen)
        .AddClass("absolute right-3 top-1/2 -translate-y-1/2")
        .Build();

    /// <summary>
    /// Gets the validation icon classes for DropdownValue component.
    /// </summary>
    /// <param name="isValid">Whether the component is valid</param>
    /// <returns>Complete CSS classes for validation icon</returns>
    protected string GetDropdownValidationIconClasses(bool isValid)
    {
        // right-10 places the icon left of the chevron, which sits at right-3.
        return new CssBuilder()
            .AddClass("absolute top-1/2 -translate-y-1/2")
            .AddClass("flex items-center")
            .AddClass("pointer-events-none")
            .AddClass("z-10")
            // Position dropdown value validation icon to the left of chevron
            .AddClass("right-10")
            // Color classes for validation state
            .AddClass(isValid ? "text-success-600" : "text-error-600")
            .Build();
    }


    /// <summary>
    /// Padding grows from pr-8 to pr-16 when the validation icon is shown, so the text does not run
    /// under the icon and chevron. A null Shadow maps through the enum's default value.
    /// </summary>
    protected string ComputedTriggerClass => new CssBuilder("inline-flex items-center justify-between gap-2 relative")
        .AddClass("transition-all duration-150")
        // Size and padding from InputStyling
        .AddClass(InputStyling.SizeClasses.GetValueOrDefault(Size))
        // Variant-specific classes
        .AddClass(InputStyling.DropdownVariantClasses.GetValueOrDefault(Variant))
        // Radius from InputStyling
        .AddClass(InputStyling.RoundedClasses.GetValueOrDefault(Rounded))
        // Shadow from InputStyling
        .AddClass(InputStyling.ShadowClasses.GetValueOrDefault(Shadow.GetValueOrDefault()))
        // Base classes
        .AddClass("w-full")
        .AddClass("focus:outline-none focus:ring-1 focus:ring-primary-500")
        .AddClass("disabled:opacity-50 disabled:cursor-not-allowed", Disabled || IsDisplayOnly || ReadOnly)
        // Apply validation border classes with variant awareness
        .AddClass(GetValidationBorderClasses())
        .AddClass(ShowValidationIcon && ShouldShowValidationState ? "pr-16" : "pr-8")
        .Build();



    // Placement mappings for class generation
    private static readonly Dictionary<DropdownPlacement, string> PlacementClasses = new()
    {
        [DropdownPlacement.BottomStart] = "top-full left-0 mt-1",
        [DropdownPlacement.BottomEnd] = "top-full right-0 mt-1",
        [DropdownPlacement.TopStart] = "bottom-full left-0 mb-1",
        [DropdownPlacement.TopEnd] = "bottom-full right-0 mb-1",
        [DropdownPlacement.LeftStart] = "right-full top-0 mr-1",
        [DropdownPlacement.LeftEnd] = "right-full bottom-0 mr-1",
        [DropdownPlacement.RightStart] = "left-full top-0 ml-1",
        [DropdownPlacement.RightEnd] = "left-full bottom-0 ml-1"
    };

    protected string ComputedMenuClass => new CssBuilder("absolute z-50")
        .AddClass(PlacementClasses.GetValueOrDefault(Placement))
        .AddClass("bg-white dark:bg-neutral-800 border border-neutral-200 dark:border-neutral-700 rounded-lg shadow-md dark:shadow-2xl")
        .AddClass("py-1 overflow-y-auto")
        .AddClass("hidden", !IsOpen)
        .Build();

    protected string ComputedMenuStyle
    {
        get
        {
            var styles = new List<string>();
            
            // Apply width, min-width and max-width when set
            if (!string.IsNullOrWhiteSpace(MenuWidth))
            {
                styles.Add($"width: {MenuWidth}");
            }
            if (!string.IsNullOrWhiteSpace(MenuMinWidth))
            {
                styles.Add($"min-width: {MenuMinWidth}");
            }
            if (!string.IsNullOrWhiteSpace(MenuMaxWidth))
            {
                styles.Add($"max-width: {MenuMaxWidth}");
            }

            // Dynamic height based on MaxVisibleItems
            // Assuming approximately 40px per item as baseline
            const int itemHeightApprox = 40;
            // Example: MaxVisibleItems = 5 gives 5 × 40 = 200px. A value of 0 gives max-height:
            // 0px, so items are clipped away entirely.
            var maxHeightPx = MaxVisibleItems * itemHeightApprox;
            styles.Add($"max-height: {maxHeightPx}px");

            // The result is always non-empty because max-height is always added. Example:
            // "min-width: 200px; max-height: 200px".
            return styles.Count > 0 ? string.Join("; ", styles) : string.Empty;
        }
    }

    /// <summary>
    /// Toggles the dropdown open/closed state.
    /// </summary>
    protected async Task ToggleDropdownAsync()
    {
        if (Disabled || ReadOnly || IsDisplayOnly) return;

        // Both the open and the close path run from here. Disabled, ReadOnly or display-only
        // triggers never toggle.
        IsOpen = !IsOpen;

        if (IsOpen)
        {
            _searchText = string.Empty;
            // The position call must come first: it imports the JS module, and the listener setup
            // below returns early while the module is null. If the import fails, the menu still
            // opens but no click-outside listener is attached.
            await CalculateMenuPositionAsync();
            await SetupClickOutsideListenerAsync();
            
            // Focus search input if searchable
            if (Searchable)
            {
                // The search input is rendered only while IsOpen is true. This pause lets a render
                // run after the earlier awaits, so _searchInputRef points at the live input before
                // it is focused.
                await Task.Delay(100);
                await FocusSearchInputAsync();
            }
            
            await OnOpen.InvokeAsync();
        }
        else
        {
            await RemoveClickOutsideListenerAsync();
            await OnClose.InvokeAsync();
        }

        StateHasChanged();
    }

    private async Task CalculateMenuPositionAsync()
    {
        try
        {
            // Use JS to calculate exact position relative to viewport
            if (_jsModule is null)
            {
                // The module is imported lazily on the first open and reused afterwards. If the
                // import fails, _jsModule stays null and the import is retried on the next open.
                _jsModule = await JSRuntime.InvokeAsync<IJSObjectReference>(
                    "import", 
                    "./_content/RalvoVio.UI/dropdown.js");
            }
            
            // Runs on every open, so the position reflects the trigger's current place in the
            // viewport.
            var position = await _jsModule.InvokeAsync<DropdownPosition>(
                "calculateDropdownPosition",
                _triggerRef,
                Placement.ToString());
            
            MenuTop = position.Top;
            MenuLeft = position.Left;
            _triggerWidthFromJs = position.Width;
        }
        catch (Exception)
        {
            // Default to relative positioning if JS fails
            MenuTop = 0;
            MenuLeft = 0;
        }
    }

    /// <summary>
    /// Handles click on a dropdown item.
    /// </summary>
    protected async Task HandleItemClickAsync(TItem item)
    {
        // Headers, dividers and disabled items are inert: the value does not change, OnItemClick
        // does not fire and the menu stays open.
        if (IsItemDisabled(item) || IsItemDivider(item) || IsItemHeader(item)) return;
        if (ValueSelector == null) throw new InvalidOperationException("ValueSelector is required for DropdownValue");

        var valueFromItem = ValueSelector(item);
        await HandleValueChangeAsync(valueFromItem);

        // Runs after the value change has been handled and before the menu closes, so OnClose,
        // when it fires, comes after OnItemClick.
        await OnItemClick.InvokeAsync(item);

        // When CloseOnItemClick is false, the menu and its click-outside listener stay active
        // after a selection.
        if (CloseOnItemClick)
        {
            IsOpen = false;
            await RemoveClickOutsideListenerAsync();
            await OnClose.InvokeAsync();
        }

        StateHasChanged();
    }

    // Item helper methods
    protected string GetItemText(TItem item) => TextSelector != null ? TextSelector(item) : item?.ToString() ?? string.Empty;
    protected string? GetItemIcon(TItem item) => IconSelector?.Invoke(item);
    protected RenderFragment? GetItemIconFragment(TItem item) => IconFragmentSelector?.Invoke(item);
    protected RenderFragment? GetItemTemplate(TItem item) => TemplateSelector?.Invoke(item);
    protected bool IsItemDisabled(TItem item) => DisabledSelector?.Invoke(item) ?? false;
    protected bool IsItemDivider(TItem item) => IsDividerSelector?.Invoke(item) ?? false;
    protected bool IsItemHeader(TItem item) => IsHeaderSelector?.Invoke(item) ?? false;
    
    protected bool IsItemSelected(TItem item)
    {
        // A null CurrentValue means nothing is selected. For a reference or nullable TValue, an
        // item whose value is null is therefore never marked selected, even though its value
        // equals CurrentValue.
        if (CurrentValue == null || ValueSelector == null) return false;
        var itemValue = ValueSelector(item);
        return EqualityComparer<TValue>.Default.Equals(itemValue, CurrentValue);
    }

    /// <summary>
    /// Dividers and headers get fixed classes; ItemClassSelector is not applied to them.
    /// </summary>
    protected string GetItemClass(TItem item)
    {
        if (IsItemDivider(item))
        {
            return "my-1 border-t border-neutral-200 dark:border-neutral-700";
        }
        if (IsItemHeader(item))
        {
            return "px-4 py-2 text-xs font-medium text-neutral-600 dark:text-neutral-400 uppercase tracking-wider";
        }

        var isSelected = IsItemSelected(item);
        var isDisabled = IsItemDisabled(item);
        var customClass = ItemClassSelector?.Invoke(item);

        // Selected and disabled classes can both apply to the same item. The custom class is
        // appended last.
        return new CssBuilder("flex items-center gap-2 px-4 py-2 text-sm transition-colors duration-150 cursor-pointer")
            .AddClass("text-neutral-700 dark:text-neutral-300 hover:bg-neutral-50 dark:hover:bg-neutral-700", !isDisabled && !isSelected)
            .AddClass("bg-primary-50 dark:bg-primary-950 text-primary-700 dark:text-primary-400 font-medium", isSelected)
            .AddClass("text-neutral-400 dark:text-neutral-600 cursor-not-allowed opacity-60", isDisabled)
            .AddClass(customClass)
            .Build();
    }

    // Click outside detection setup
    private async Task SetupClickOutsideListenerAsync()
    {
        try
        {
            if (_jsModule is null) return;
            
            // Create DotNet reference if needed
            _dotNetReference ??= DotNetObjectReference.Create(this);
            
            // The returned id is the only handle used to remove this listener later.
            _clickOutsideListenerId = await _jsModule.InvokeAsync<string>(
                "addClickOutsideListener",
                _dropdownRef,
                _dotNetReference,
                "OnClickOutside"
            );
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
            // The id is cleared only after a successful removal, so a failed removal leaves it set
            // and the next call tries again.
            if (_jsModule is not null && !string.IsNullOrEmpty(_clickOutsideListenerId))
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

    private async Task FocusSearchInputAsync()
    {
        try
        {
            if (_jsModule is not null)
                await _jsModule.InvokeVoidAsync("focusElement", _searchInputRef);
        }
        catch { }
    }

    private void OnSearchInput(ChangeEventArgs e)
    {
        // Only the text is stored; FilteredItems recomputes the list on the next render.
        _searchText = e.Value?.ToString() ?? string.Empty;
        StateHasChanged();
    }

    /// <summary>
    /// Invokable method called from JS when a click happens outside the dropdown.
    /// </summary>
    [JSInvokable]
    public async Task OnClickOutside()
    {
        // A JS callback can arrive after the menu has already closed, for example through an item
        // click. The IsOpen check makes the late call a no-op.
        if (IsOpen)
        {
            IsOpen = false;
            await RemoveClickOutsideListenerAsync();
            await OnClose.InvokeAsync();
            StateHasChanged();
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender && !_hasRendered)
        {
            _hasRendered = true;
        }

        await base.OnAfterRenderAsync(firstRender);
    }
    
    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        
        // Checked on every parameter update, so the component fails fast whenever ValueSelector is
        // missing, not only on first render.
        if (ValueSelector == null)
        {
            throw new InvalidOperationException("DropdownValue requires ValueSelector parameter. Use Dropdown<T> instead if you want to bind the entire item object.");
        }
    }

    /// <summary>
    /// Disposes JavaScript resources managed by this component.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        try
        {
            // The listener is removed first because removal goes through _jsModule, which is
            // disposed last. Disposing the .NET reference before the module stops further JS
            // callbacks into this instance. Any failure here is swallowed.
            await RemoveClickOutsideListenerAsync();
           
            // Dispose DotNetObjectReference
            _dotNetReference?.Dispose();
           
            // Dispose JavaScript module reference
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
    
    /// <summary>
    /// DropdownValue is display-only and doesn't support direct text input parsing.
    /// The value is set programmatically based on user selections from the dropdown items.
    /// </summary>
    /// <param name="value">The input string (ignored for DropdownValue)</param>
    /// <param name="result">Always returns default value</param>
    /// <param name="validationErrorMessage">No validation errors since this is display-only</param>
    /// <returns>Always returns true as this component doesn't support direct parsing</returns>
    protected override bool TryParseValueFromString(string value, out TValue result, out string validationErrorMessage)
    {
        // DropdownValue is display-only - value is set programmatically from dropdown selection
        result = default(TValue);
        validationErrorMessage = string.Empty; // No validation errors since this is display-only
        // Every string parses successfully to default(TValue). The value only changes through item
        // selection.
        return true;
    }

    /// <summary>
    /// Sequence numbers are fixed per call site and must stay constant. The branches use distinct
    /// numbers so the renderer can diff them.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Container
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", ComputedContainerClass);
        // The outer container, not the trigger, is the region handed to the click-outside
        // listener. The trigger and the menu are both inside it, so clicks on either never count
        // as outside.
        builder.AddElementReferenceCapture(3, element => _dropdownRef = element);

        if (!string.IsNullOrWhiteSpace(Label))
        {
            builder.OpenComponent<Form.Label>(4);
            builder.AddComponentParameter(5, "For", InputId);
            builder.AddComponentParameter(6, "Text", Label);
            builder.AddComponentParameter(7, "Required", Required);
            builder.AddComponentParameter(8, "FontWeight", LabelFontWeight);
            builder.AddComponentParameter(9, "TextTransform", LabelTextTransform);
            builder.AddComponentParameter(10, "Class", "mb-1.5");
            builder.CloseComponent();
        }

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "relative");

        // Trigger button
        builder.OpenElement(13, "button");
        builder.AddAttribute(14, "type", "button");
        builder.AddAttribute(15, "id", InputId);
        builder.AddAttribute(16, "class", ComputedTriggerClass);
        builder.AddAttribute(17, "disabled", Disabled || ReadOnly || IsDisplayOnly);
        builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleDropdownAsync));
        builder.AddEventStopPropagationAttribute(19, "onclick", true);
        builder.AddAttribute(20, "aria-haspopup", "true");
        builder.AddAttribute(21, "aria-expanded", IsOpen ? "true" : "false");
        builder.AddAttribute(22, "aria-label", AriaLabel ?? "Menu dropdown");
        builder.AddElementReferenceCapture(23, element => _triggerRef = element);

        // TriggerContent replaces the whole trigger body, including the validation icon and the
        // chevron.
        if (TriggerContent != null)
        {
            builder.AddContent(24, TriggerContent);
        }
        else
        {
            if (!string.IsNullOrEmpty(Text))
            {
                builder.OpenElement(25, "span");
                builder.AddAttribute(26, "class", "flex-1 min-w-0 truncate text-left text-neutral-900 dark:text-neutral-100");
                builder.AddContent(27, Text);
                builder.CloseElement();
            }
            else if (CurrentValue != null && SelectedItem != null)
            {
                if (SelectedItemTemplate != null)
                {
                    builder.AddContent(28, SelectedItemTemplate(SelectedItem));
                }
                else
                {
                    builder.OpenElement(29, "span");
                    builder.AddAttribute(30, "class", "flex-1 min-w-0 truncate text-left text-neutral-900 dark:text-neutral-100");
                    builder.AddContent(31, GetItemText(SelectedItem));
                    builder.CloseElement();
                }
            }
            else
            {
                builder.OpenElement(32, "span");
                builder.AddAttribute(33, "class", "flex-1 min-w-0 truncate text-left text-neutral-500 dark:text-neutral-400");
                // This uses the same fallback chain as DisplayText and must stay in step with it.
                builder.AddContent(34, TriggerText ?? Placeholder ?? "Seleziona");
                builder.CloseElement();
            }

            // Validation icon
            if (ShowValidationIcon && ShouldShowValidationState)
            {
                builder.OpenElement(35, "span");
                builder.AddAttribute(36, "class", GetDropdownValidationIconClasses(IsValid));
                builder.OpenComponent<Icon.Icon>(37);
                builder.AddComponentParameter(38, "Name", IsValid ? IconName.CheckCircle : IconName.XCircle);
                builder.AddComponentParameter(39, "Size", Size.Sm);
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Chevron
            builder.OpenElement(40, "svg");
            builder.AddAttribute(41, "class", ComputedChevronClass);
            builder.AddAttribute(42, "fill", "none");
            builder.AddAttribute(43, "stroke", "currentColor");
            builder.AddAttribute(44, "viewBox", "0 0 24 24");
            builder.AddAttribute(45, "aria-hidden", "true");
            builder.AddMarkupContent(46, "<path stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke-width=\"2\" d=\"M19 9l-7 7-7-7\"></path>");
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();

        // Menu
        if (IsOpen)
        {
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", ComputedMenuClass);
            builder.AddAttribute(49, "style", ComputedMenuStyle);
            builder.AddEventStopPropagationAttribute(50, "onclick", true);

            if (Searchable)
            {
                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "px-2 py-2 border-b border-neutral-200 dark:border-neutral-700");
                builder.OpenElement(53, "input");
                builder.AddAttribute(54, "type", "text");
                // Written from _searchText, which is cleared on each open, so a previous filter
                // never carries over.
                builder.AddAttribute(55, "value", _searchText);
                builder.AddAttribute(56, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSearchInput));
                builder.AddEventStopPropagationAttribute(57, "oninput", true);
                // Stopping mousedown here keeps a press in the search field from reaching the
                // ancestor handlers.
                builder.AddEventStopPropagationAttribute(58, "onmousedown", true);
                builder.AddAttribute(59, "placeholder", SearchPlaceholder);
                builder.AddAttribute(60, "class", "w-full px-3 py-1.5 text-sm bg-white dark:bg-neutral-900 border border-neutral-300 dark:border-neutral-600 rounded focus:outline-none focus:ring-1 focus:ring-primary-500 focus:border-primary-500");
                builder.AddElementReferenceCapture(61, element => _searchInputRef = element);
                builder.CloseElement();
                builder.CloseElement();
            }

            // FilteredItems is enumerated twice, once here and once in the loop, so the filter
            // runs twice per render.
            if (Items != null && FilteredItems.Any())
            {
                foreach (var item in FilteredItems)
                {
                    // Divider is checked before header, so an item flagged as both renders as a
                    // divider.
                    if (IsItemDivider(item))
                    {
                        builder.OpenElement(62, "div");
                        builder.AddAttribute(63, "class", GetItemClass(item));
                        builder.CloseElement();
                    }
                    else if (IsItemHeader(item))
                    {
                        builder.OpenElement(64, "div");
                        builder.AddAttribute(65, "class", GetItemClass(item));
                        builder.AddContent(66, GetItemText(item));
                        builder.CloseElement();
                    }
                    else
                    {
                        // A template replaces the icon, text and checkmark. Only the item classes
                        // and the mousedown handler still apply.
                        var template = GetItemTemplate(item);
                        if (template != null)
                        {
                            builder.OpenElement(67, "div");
                            builder.AddAttribute(68, "class", GetItemClass(item));
                            // Selection fires on mousedown, not click. PreventDefault keeps the
                            // mousedown from moving focus off the search input, and
                            // StopPropagation keeps ancestor handlers from also receiving it.
                            builder.AddAttribute(69, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleItemClickAsync(item)));
                            builder.AddEventPreventDefaultAttribute(70, "onmousedown", true);
                            builder.AddEventStopPropagationAttribute(71, "onmousedown", true);
                            builder.AddContent(72, template);
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.OpenElement(73, "div");
                            builder.AddAttribute(74, "class", GetItemClass(item));
                            // Same mousedown handling as template items: prevent the focus change,
                            // stop propagation, then select.
                            builder.AddAttribute(75, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleItemClickAsync(item)));
                            builder.AddEventPreventDefaultAttribute(76, "onmousedown", true);
                            builder.AddEventStopPropagationAttribute(77, "onmousedown", true);

                            var iconFragment = GetItemIconFragment(item);
                            var icon = GetItemIcon(item);
                            // Both selectors are evaluated, but the fragment wins when it is
                            // non-null. A blank icon string renders nothing.
                            if (iconFragment != null)
                            {
                                builder.OpenElement(78, "span");
                                builder.AddAttribute(79, "class", "flex-shrink-0");
                                builder.AddContent(80, iconFragment);
                                builder.CloseElement();
                            }
                            else if (!string.IsNullOrWhiteSpace(icon))
                            {
                                builder.OpenElement(81, "span");
                                builder.AddAttribute(82, "class", "flex-shrink-0");
                                builder.AddContent(83, icon);
                                builder.CloseElement();
                            }

                            builder.OpenElement(84, "span");
                            builder.AddAttribute(85, "class", "flex-1");
                            builder.AddContent(86, GetItemText(item));
                            builder.CloseElement();

                            if (IsItemSelected(item))
                            {
                                builder.AddMarkupContent(87, "<svg class=\"w-4 h-4 flex-shrink-0\" fill=\"currentColor\" viewBox=\"0 0 20 20\"><path fill-rule=\"evenodd\" d=\"M16.707 5.293a1 1 0 010 1.414l-8 8a1 1 0 01-1.414 0l-4-4a1 1 0 011.414-1.414L8 12.586l7.293-7.293a1 1 0 011.414 0z\" clip-rule=\"evenodd\"></path></svg>");
                            }

                            builder.CloseElement();
                        }
                    }
                }
            }
            else if (Searchable && !string.IsNullOrWhiteSpace(_searchText))
            {
                builder.AddMarkupContent(88, "<div class=\"px-4 py-3 text-sm text-neutral-500 dark:text-neutral-400 text-center\">Nessun risultato trovato</div>");
            }

            if (ChildContent != null)
            {
                // ChildContent comes after the items inside the scrolling menu, so it is subject
                // to the same max-height.
                builder.AddContent(89, ChildContent);
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
