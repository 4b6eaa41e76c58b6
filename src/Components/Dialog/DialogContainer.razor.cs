using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace RalvoVio.UI.Components.Dialog;

public class DialogContainer : DialogContainerBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        foreach (var dialog in Dialogs)
        {
            // Keyed by id, so removing one dialog never hands its component (and hidden state) to
            // another.
            builder.OpenComponent<Dialog>(0);
            builder.SetKey(dialog.Id);
            builder.AddComponentParameter(1, "Options", dialog.Options);
            builder.AddComponentParameter(2, "OnClose", EventCallback.Factory.Create(this, () => RemoveDialog(dialog.Id)));
            builder.CloseComponent();
        }
    }
}
