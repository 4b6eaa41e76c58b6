using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Components.Icon;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;

namespace RalvoVio.UI.Components.TabControl;

/// <summary>
/// Tab control component for tabbed interfaces.
/// Supports WAI-ARIA accessibility patterns.
/// </summary>
public partial class TabControl : RalvoVio.UI.Components.Base.ComponentBase
{
    private static readonly Dictionary<Size, string> SizeClasses = new()
    {
        [Size.Xs] = "text-xs px-3 py-1.5",
        [Size.Sm] = "text-sm px-4 py-2",
        [Size.Md] = "text-sm px-5 py-2.5",
        [Size.Lg] = "text-base px-6 py-3",
        [Size.Xl] = "text-lg px-7 py-3.5"
    };

    private static readonly Dictionary<Color, string> UnderlineActiveClasses = new()
    {
        [Color.Default] = "border-neutral-600 text-neutral-900",
        [Color.Primary] = "border-primary-600 text-primary-600",
        [Color.Secondary] = "border-neutral-600 text-neutral-900",
        [Color.Success] = "border-success-600 text-success-600",
        [Color.Warning] = "border-warning-500 text-warning-600",
        [Color.Danger] = "border-error-600 text-error-600",
        [Color.Info] = "border-info-600 text-info-600"
    };

    private static readonly Dictionary<Color, string> PillsActiveClasses = new()
    {
        [Color.Default] = "bg-neutral-100 text-neutral-900",
        [Color.Primary] = "bg-primary-100 text-primary-700",
        [Color.Secondary] = "bg-neutral-100 text-neutral-900",
        [Color.Success] = "bg-success-100 text-success-700",
        [Color.Warning] = "bg-warning-100 text-warning-700",
        [Color.Danger] = "bg-error-100 text-error-700",
        [Color.Info] = "bg-info-100 text-info-700"
    };

    /// <summary>
    /// Tab content - contains TabItem components.
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Size of the tabs.
    /// </summary>
    [Parameter]
    public Size Size { get; set; } = Size.Md;

    /// <summary>
    /// Color theme of the tabs.
    /// </summary>
    [Parameter]
    public Color Color { get; set; } = Color.Primary;

    /// <summary>
    /// Visual style of the tabs.
    /// </summary>
    [Parameter]
    public TabStyle Style { get; set; } = TabStyle.Pills;

    /// <summary>
    /// The index of the active tab.
    /// </summary>
    [Parameter]
    public int ActiveIndex { get; set; }

    /// <summary>
    /// Callback when active tab changes.
    /// </summary>
    [Parameter]
    public EventCallback<int> ActiveIndexChanged { get; set; }

    /// <summary>
    /// Display tabs in full width.
    /// </summary>
    [Parameter]
    public bool FullWidth { get; set; }

    /// <summary>
    /// Callback when tab changes.
    /// </summary>
    [Parameter]
    public EventCallback<int> OnTabChange { get; set; }

    private List<TabItem> _tabs = [];

    /// <summary>
    /// The shown tab; follows ActiveIndex only when that parameter's value changes.
    /// </summary>
    private int _activeIndex;
    private int? _lastActiveIndex;

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        if (ActiveIndex != _lastActiveIndex)
        {
            _lastActiveIndex = ActiveIndex;
            _activeIndex = ActiveIndex;
        }
    }

    /// <summary>
    /// A TabItem gets its parameters after the tab strip is rendered, so it asks for a re-render
    /// when its label, icon or disabled state changed.
    /// </summary>
    internal void TabChanged() => StateHasChanged();

    internal void AddTab(TabItem tab)
    {
        _tabs.Add(tab);
        // The tab strip is rendered before ChildContent, where the TabItems initialize. So the
        // parent must render again for newly added tabs to appear.
        StateHasChanged();
    }

    internal void RemoveTab(TabItem tab)
    {
        // Removing a tab shifts the index of every later tab down by one, so the shown index
        // moves down with it when a tab before it, or the shown last tab, is removed.
        var index = _tabs.IndexOf(tab);
        _tabs.Remove(tab);
        if (index >= 0 && _activeIndex > 0 && (index < _activeIndex || _activeIndex >= _tabs.Count))
        {
            _activeIndex--;
        }
        StateHasChanged();
    }

    protected async Task SelectTab(int index)
    {
        // Disabled here is the control-wide flag. Per-tab disabling relies on the button's
        // disabled attribute suppressing the click.
        if (index == _activeIndex || Disabled) return;

        // Set locally before notifying, so the new tab shows even when no two-way binding is
        // attached, and the parameter is left to the parent. Both callbacks receive the same
        // index, ActiveIndexChanged first.
        _activeIndex = index;
        await ActiveIndexChanged.InvokeAsync(index);
        await OnTabChange.InvokeAsync(index);
    }

    protected string GetTabListClass()
    {
        var builder = new CssBuilder()
            .AddClass("flex")
            .AddClass("w-full", FullWidth);

        // Any style other than Underline is drawn as pills.
        if (Style == TabStyle.Underline)
        {
            builder.AddClass("border-b border-neutral-200 dark:border-neutral-700");
        }
        else
        {
            builder.AddClass("gap-1 p-1 bg-neutral-100 dark:bg-neutral-800 rounded-lg");
        }

        // The caller's Class goes on the tab list, not on the outer wrapper.
        builder.AddClass(Class);
        return builder.Build();
    }

    protected string GetTabClass(int index, bool isDisabled)
    {
        var isActive = index == _activeIndex;
        var builder = new CssBuilder()
            .AddClass("font-medium transition-all duration-150")
            .AddClass(SizeClasses.GetValueOrDefault(Size));

        // Disabled tabs get neither active nor hover styling, even when their index equals
        // ActiveIndex.
        if (isDisabled)
        {
            builder.AddClass("opacity-50 cursor-not-allowed text-neutral-400 dark:text-neutral-600");
        }
        else
        {
            builder.AddClass("cursor-pointer");

            if (Style == TabStyle.Underline)
            {
                // Every enabled underline tab reserves a 2px bottom border. Inactive tabs make it
                // transparent, so switching tabs does not shift the layout.
                builder.AddClass("border-b-2");
                if (isActive)
                {
                    builder.AddClass(UnderlineActiveClasses.GetValueOrDefault(Color));
                }
                else
                {
                    builder.AddClass("border-transparent text-neutral-600 dark:text-neutral-400 hover:text-neutral-900 dark:hover:text-neutral-100");
                }
            }
            else
            {
                builder.AddClass("rounded-md");
                if (isActive)
                {
                    builder.AddClass(PillsActiveClasses.GetValueOrDefault(Color));
                }
                else
                {
                    builder.AddClass("text-neutral-600 dark:text-neutral-400 hover:bg-neutral-50 dark:hover:bg-neutral-700");
                }
            }
        }

        if (FullWidth)
        {
            // Paired with w-full on the tab list, so the tabs share the row equally.
            builder.AddClass("flex-1 text-center");
        }

        return builder.Build();
    }

    protected string GetTabContentClass()
    {
        return new CssBuilder()
            .AddClass("mt-4")
            .Build();
    }

    /// <summary>
    /// Builds attributes for the tab list element.
    /// </summary>
    protected Dictionary<string, object> BuildTabListAttributes()
    {
        var attributes = new Dictionary<string, object>
        {
            { "role", "tablist" }
        };

        // Add custom ID if provided
        if (!string.IsNullOrWhiteSpace(Id))
        {
            attributes["id"] = Id;
        }

        // Add aria attributes
        foreach (var (key, value) in BuildAriaAttributes())
        {
            attributes[key] = value;
        }

        // Merged last, so entries from the base component's merge can combine with or override
        // role, id and aria values.
        return MergeAttributes(attributes);
    }

    /// <summary>
    /// Builds attributes for a tab button.
    /// </summary>
    protected Dictionary<string, object> BuildTabAttributes(int index, bool isDisabled)
    {
        var isActive = index == _activeIndex;
        // These id patterns must match those built in BuildPanelAttributes, so that aria-controls
        // and aria-labelledby link each tab to its panel.
        var tabId = $"{ComponentId}-tab-{index}";
        var panelId = $"{ComponentId}-panel-{index}";

        return new Dictionary<string, object>
        {
            { "role", "tab" },
            { "id", tabId },
            { "aria-selected", isActive.ToString().ToLower() },
            { "aria-controls", panelId },
            { "tabindex", isActive && !isDisabled ? 0 : -1 },
            { "aria-disabled", isDisabled.ToString().ToLower() }
        };
    }

    /// <summary>
    /// Builds attributes for a tab panel.
    /// </summary>
    protected Dictionary<string, object> BuildPanelAttributes(int index)
    {
        // Only the active panel is rendered. If ActiveIndex falls outside 0 to count minus 1, no
        // panel is shown.
        var tabId = $"{ComponentId}-tab-{index}";
        var panelId = $"{ComponentId}-panel-{index}";

        return new Dictionary<string, object>
        {
            { "role", "tabpanel" },
            { "id", panelId },
            { "aria-labelledby", tabId }
        };
    }
}

/// <summary>
/// Individual tab item component.
/// </summary>
public class TabItem : Microsoft.AspNetCore.Components.ComponentBase, IDisposable
{
    /// <summary>
    /// Parent TabControl component.
    /// </summary>
    [CascadingParameter]
    public TabControl? Parent { get; set; }

    /// <summary>
    /// Tab content.
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Tab label.
    /// </summary>
    [Parameter]
    public string? Label { get; set; }

    /// <summary>
    /// Custom label content.
    /// </summary>
    [Parameter]
    public RenderFragment? LabelContent { get; set; }

    /// <summary>
    /// Icon content.
    /// </summary>
    [Parameter]
    public RenderFragment? Icon { get; set; }

    /// <summary>
    /// Icon name from the icon catalog.
    /// </summary>
    [Parameter]
    public IconName? IconName { get; set; }

    /// <summary>
    /// Whether the tab is disabled.
    /// </summary>
    [Parameter]
    public bool Disabled { get; set; }

    /// <summary>
    /// Registration happens at initialization, so a tab's index is the order in which TabItems
    /// first initialize. That index drives selection, the ids and which panel is shown.
    /// </summary>
    protected override void OnInitialized()
    {
        Parent?.AddTab(this);
    }

    private (string?, bool, IconName?) _shown;

    protected override void OnParametersSet()
    {
        // The parent rendered its tab strip with the previous values; have it render again.
        if ((Label, Disabled, IconName) != _shown)
        {
            _shown = (Label, Disabled, IconName);
            Parent?.TabChanged();
        }
    }

    public void Dispose()
    {
        Parent?.RemoveTab(this);
    }

    /// <summary>
    /// Renders nothing itself. The parent renders the label, icon and ChildContent from its _tabs
    /// list.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
    }
}
