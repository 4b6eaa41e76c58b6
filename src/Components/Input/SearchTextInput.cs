using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;

namespace RalvoVio.UI.Components.Input;

/// <summary>
/// Search text input component with search icon and optional item count display.
/// Built on top of TextInput with pre-configured search icon and clear button.
/// </summary>
public class SearchTextInput : ComponentBase
{
    /// <summary>Current search text value</summary>
    [Parameter]
    public string SearchText { get; set; } = string.Empty;

    /// <summary>Whether to show item count (visible / total)</summary>
    [Parameter]
    public bool ShowItemCount { get; set; } = true;

    /// <summary>Number of visible/filtered items</summary>
    [Parameter]
    public int VisibileItemCount { get; set; }

    /// <summary>Total number of items</summary>
    [Parameter]
    public int TotaleItemCount { get; set; }

    /// <summary>Placeholder text for search input</summary>
    [Parameter]
    public string Placeholder { get; set; } = "Filtra elementi";

    /// <summary>Event callback when search text changes</summary>
    [Parameter]
    public EventCallback<string> SearchTextChanged { get; set; }

    /// <summary>Custom width for the input (default: w-full)</summary>
    [Parameter]
    public string Width { get; set; } = "w-full";

    /// <summary>
    /// Handles search text changes and invokes the SearchTextChanged callback.
    /// </summary>
    private async Task OnValueChanged(string? value)
    {
        // The clear button sends null; SearchText is never null.
        value ??= string.Empty;
        // The new text is stored locally so the next render passes it back to TextInput, even if
        // the parent does not re-render.
        SearchText = value;

        // Notifica il cambiamento all'utente
        if (SearchTextChanged.HasDelegate)
        {
            await SearchTextChanged.InvokeAsync(value);
        }
    }

    /// <summary>
    /// Builds the render tree with TextInput configured for search with icon and item count display.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The Value and ValueChanged passed here, without a ValueExpression, put TextInput in its
        // self-managed mode, where it creates its own ValueExpression wrapper.
        __builder.OpenComponent<TextInput>(0);
        __builder.AddComponentParameter(1, "Value", SearchText);
        __builder.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<string>(this, OnValueChanged));
        __builder.AddComponentParameter(3, "Placeholder", Placeholder);
        __builder.AddComponentParameter(4, "ShowClearButton", true);
        __builder.AddComponentParameter(5, "IconStartName", IconName.Search);
        __builder.AddComponentParameter(6, "Width", Width);
        // IconEnd is always passed, even when ShowItemCount is false, so TextInput treats it as a
        // present end icon and reserves right padding for it. The empty fragment then renders
        // nothing.
        __builder.AddAttribute(7, "IconEnd", (RenderFragment)((__builder2) => 
        {
            if (ShowItemCount)
            {
                __builder2.OpenElement(8, "span");
                __builder2.AddAttribute(9, "class", "w-auto text-sm font-medium text-black dark:text-white");
                // For example, 3 matching items out of 10 show as "3 / 10".
                __builder2.AddContent(10, $"{VisibileItemCount} / {TotaleItemCount}");
                __builder2.CloseElement();
            }
        }));
        __builder.CloseComponent();
    }
}
