using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace RalvoVio.UI.Components.Tooltip;
public class TooltipBase : RalvoVio.UI.Components.Base.ComponentBase, IAsyncDisposable
{
    [Inject] private IJSRuntime JSRuntime { get; set; } = null!;

    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public TooltipPosition Position { get; set; } = TooltipPosition.Bottom;
    [Parameter] public string? Text { get; set; }

    protected ElementReference containerRef;
    protected ElementReference tooltipRef;

    private IJSObjectReference? tooltipModule;
    private IJSObjectReference? tooltipInstance;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // Same condition as the tooltip span in Tooltip.razor: with no Text, or while Disabled,
        // nothing is imported, both references stay null, and DisposeAsync skips the JS cleanup.
        if (firstRender && !string.IsNullOrWhiteSpace(Text) && !Disabled)
        {
            try
            {
                // The path points to the static web assets shipped with the RalvoVio.UI library.
                tooltipModule = await JSRuntime.InvokeAsync<IJSObjectReference>(
                    "import", "./_content/RalvoVio.UI/tooltip.js");

                // The enum name is lowercased before it is passed to the script, so
                // TooltipPosition.Bottom becomes "bottom".
                var positionString = Position.ToString().ToLower();
                tooltipInstance = await tooltipModule.InvokeAsync<IJSObjectReference>(
                    "initTooltip", containerRef, tooltipRef, positionString);
            }
            catch
            {
                // Silently fail if JS is not loaded
            }
        }
    }

    public async ValueTask DisposeAsync()
    {
        // Dispose the instance before the module it came from. Each step has its own try block, so
        // a failure in one still lets the next one run.
        if (tooltipInstance != null)
        {
            try
            {
                await tooltipInstance.InvokeVoidAsync("dispose");
                await tooltipInstance.DisposeAsync();
            }
            catch
            {
                // Silently fail
            }
        }

        if (tooltipModule != null)
        {
            try
            {
                await tooltipModule.DisposeAsync();
            }
            catch
            {
                // Silently fail
            }
        }

        // Base disposal runs last, after the JS references have been released.
        Dispose();
        GC.SuppressFinalize(this);
    }
}
