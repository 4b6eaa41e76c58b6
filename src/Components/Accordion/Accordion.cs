using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Constants;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace RalvoVio.UI.Components.Accordion;

/// <summary>
/// A Blazor Accordion component that organizes content into collapsible sections.
/// Supports single-item or multi-item expansion.
/// </summary>
public class Accordion : Base.ComponentBase
{
    /// <summary>
    /// Holds ItemIds of open sections; with AllowMultiple off it contains at most one entry.
    /// </summary>
    private readonly HashSet<string> _openItems = new();

    /// <summary>
    /// Registration order defines the index used by SelectedIndex; duplicate registrations are
    /// ignored so indices stay stable.
    /// </summary>
    private readonly List<AccordionItem> _registeredItems = new();

    private bool _isFirstRender = true;

    /// <summary>
    /// The SelectedIndex last applied; the parameter is followed only when its value changes.
    /// </summary>
    private int? _syncedIndex;

    private static Dictionary<Size, string> PaddingClasses => CommonStyles.PaddingClasses;

    private static Dictionary<Size, string> GapClasses = new()
    {
        [Size.Xs] = "gap-0.5",
        [Size.Sm] = "gap-1",
        [Size.Md] = "gap-1.5",
        [Size.Lg] = "gap-2",
        [Size.Xl] = "gap-3"
    };

    /// <summary>
    /// The child content (AccordionItem components).
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Whether multiple items can be open simultaneously (default: false).
    /// </summary>
    [Parameter]
    public bool AllowMultiple { get; set; } = false;

    /// <summary>
    /// The visual size of the accordion affecting the spacing between items.
    /// </summary>
    [Parameter]
    public Size Size { get; set; } = Size.Md;

    /// <summary>
    /// The rounded corner style of the accordion container.
    /// </summary>
    [Parameter]
    public Rounded Rounded { get; set; } = Rounded.Md;

    /// <summary>
    /// The shadow level applied to the accordion container.
    /// </summary>
    [Parameter]
    public Shadow Shadow { get; set; } = Shadow.None;

    /// <summary>
    /// Whether to show a border around the accordion (default: true).
    /// </summary>
    [Parameter]
    public bool Bordered { get; set; } = true;

    /// <summary>
    /// Whether the accordion should take full width (default: true).
    /// </summary>
    [Parameter]
    public bool FullWidth { get; set; } = true;

    /// <summary>
    /// The index of the currently selected/expanded item (for two-way binding).
    /// </summary>
    [Parameter]
    public int? SelectedIndex { get; set; }

    /// <summary>
    /// Event callback invoked when the selected index changes.
    /// </summary>
    [Parameter]
    public EventCallback<int?> SelectedIndexChanged { get; set; }

    /// <summary>
    /// Event callback invoked when any item is toggled open/closed.
    /// </summary>
    [Parameter]
    public EventCallback<string> OnItemToggled { get; set; }

    internal void RegisterItem(AccordionItem item)
    {
        if (!_registeredItems.Contains(item))
        {
            _registeredItems.Add(item);
        }
    }

    internal void UnregisterItem(AccordionItem item)
    {
        _registeredItems.Remove(item);
    }

    /// <summary>
    /// Returns -1 for an item that is not registered.
    /// </summary>
    internal int GetItemIndex(AccordionItem item)
    {
        return _registeredItems.IndexOf(item);
    }

    internal bool IsItemOpen(string itemId)
    {
        return _openItems.Contains(itemId);
    }

    internal async Task ToggleItemAsync(string itemId)
    {
        if (string.IsNullOrWhiteSpace(itemId))
            return;

        bool wasOpen = _openItems.Contains(itemId);

        if (wasOpen)
        {
            _openItems.Remove(itemId);
        }
        else
        {
            // Single mode closes every other section before opening this one.
            if (!AllowMultiple)
            {
                _openItems.Clear();
            }
            _openItems.Add(itemId);
        }

        // Index binding runs before OnItemToggled so the toggled handler sees the updated parent
        // state.
        await UpdateSelectedIndexAsync();
        await OnItemToggled.InvokeAsync(itemId);
        StateHasChanged();
    }

    private async Task UpdateSelectedIndexAsync()
    {
        // SelectedIndex is only reported in single mode; in multi mode it is cleared only when
        // every section closes.
        if (!AllowMultiple && _openItems.Count == 1)
        {
            var openItemId = _openItems.First();
            var openItem = _registeredItems.FirstOrDefault(i => i.ItemId == openItemId);
            if (openItem != null)
            {
                var index = _registeredItems.IndexOf(openItem);
                // Skips the callback when the parent already holds this index, avoiding a
                // redundant parent re-render.
                if (SelectedIndex != index)
                {
                    await SelectedIndexChanged.InvokeAsync(index);
                }
            }
        }
        else if (_openItems.Count == 0 && SelectedIndex.HasValue)
        {
            await SelectedIndexChanged.InvokeAsync(null);
        }
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        
        // Items register while children render, so before the first render the list is empty and
        // an index could not be resolved.
        if (_isFirstRender)
            return; // Don't sync during first render
            
        SyncSelectedIndex();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        
        if (firstRender)
        {
            _isFirstRender = false;
            // Children have registered by now, so the bound index can be mapped to an item; the
            // extra render shows it opened.
            SyncSelectedIndex();
            StateHasChanged();
        }
    }

    private void SyncSelectedIndex()
    {
        // An unchanged index leaves the open items alone, so clicks and IsOpenInitially survive
        // a parent re-render.
        if (SelectedIndex == _syncedIndex)
            return;
        _syncedIndex = SelectedIndex;

        // Sync from parameter to internal state
        if (SelectedIndex.HasValue && SelectedIndex.Value >= 0 && SelectedIndex.Value < _registeredItems.Count)
        {
            var itemToOpen = _registeredItems[SelectedIndex.Value];
            if (itemToOpen != null)
            {
                if (!AllowMultiple)
                {
                    _openItems.Clear();
                }

                // Guard keeps multi mode from re-adding; in single mode the set was just cleared,
                // so it always adds.
                if (!IsItemOpen(itemToOpen.ItemId))
                {
                    _openItems.Add(itemToOpen.ItemId);
                }
            }
        }
        else if (!SelectedIndex.HasValue)
        {
            _openItems.Clear();
        }
    }

    protected string ComputedClass
    {
        get
        {
            var builder = new CssBuilder()
                .AddClass("flex flex-col")
                .AddClass(GapClasses.GetValueOrDefault(Size))
                .AddClass("w-full max-w-full", FullWidth)
                .AddClass("w-auto", !FullWidth)
                .AddClass("relative")
                .AddClass("transition-all duration-200 ease-out");

            if (Shadow != Shadow.None)
            {
                var shadowClass = CommonStyles.ShadowClasses.GetValueOrDefault(Shadow);
                builder.AddClass(shadowClass);
            }

            builder.AddClass(Class);
            return builder.Build();
        }
    }

    protected Dictionary<string, object> BuildAccordionAttributes()
    {
        var attributes = new Dictionary<string, object>
        {
            ["class"] = ComputedClass
        };

        if (!string.IsNullOrWhiteSpace(Id))
        {
            attributes["id"] = Id;
        }

        // Lowercased because ToString gives "True"/"False" and ARIA expects "true"/"false".
        attributes["aria-multiselectable"] = AllowMultiple.ToString().ToLower();

        // ARIA attributes are copied over the class and id entries, and captured attributes are
        // merged last so they win.
        var ariaAttrs = BuildAriaAttributes();
        foreach (var kv in ariaAttrs)
        {
            attributes[kv.Key] = kv.Value;
        }

        return MergeAttributes(attributes);
    }

    /// <summary>
    /// Renders the accordion container and cascades this instance to its items.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddMultipleAttributes(1, BuildAccordionAttributes());
        // Added after the merged attributes, so this role takes precedence over a role passed by
        // the parent.
        builder.AddAttribute(2, "role", "tablist");
        // Cascades this instance so each AccordionItem can register itself and ask whether it is
        // open.
        builder.OpenComponent<CascadingValue<Accordion>>(3);
        builder.AddAttribute(4, nameof(CascadingValue<Accordion>.Value), this);
        builder.AddAttribute(5, nameof(CascadingValue<Accordion>.ChildContent), (RenderFragment)(content =>
        {
            content.AddContent(6, ChildContent);
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
