using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace RalvoVio.UI.Components.Dialog;

public class DialogContainer : DialogContainerBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        foreach (var dialog in Dialogs)
        {
            // Every dialog uses sequence 0 with no key, so removing one from the middle makes
            // Blazor reuse components by position and shift Options between them.
            builder.OpenComponent<Dialog>(0);
            builder.AddComponentParameter(1, "Options", dialog.Options);
            builder.AddComponentParameter(2, "OnClose", EventCallback.Factory.Create(this, () => RemoveDialog(dialog.Id)));
            builder.CloseComponent();
        }
    }
}
