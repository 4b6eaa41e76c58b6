/*
 * Keeps the container's list of open dialogs in step with DialogService: a shown dialog is
 * appended and a closed one removed, each change followed by a re-render. The service handlers are
 * subscribed on initialization and unsubscribed on disposal.
 */
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Services;
using Microsoft.AspNetCore.Components;

namespace RalvoVio.UI.Components.Dialog;

public class DialogContainerBase : RalvoVio.UI.Components.Base.ComponentBase, IDisposable
{
    [Inject]
    private DialogService DialogService { get; set; } = null!;

    /// <summary>
    /// The list order is the render order, so a dialog shown later renders after the earlier ones.
    /// </summary>
    protected List<DialogInstance> Dialogs { get; set; } = new();

    protected override void OnInitialized()
    {
        base.OnInitialized();
        DialogService.OnShow += HandleShowDialog;
        DialogService.OnClose += HandleCloseDialog;
    }

    private void HandleShowDialog(DialogInstance dialog)
    {
        // Service events can be raised off the renderer's synchronization context, so the list
        // change and the re-render are marshalled through InvokeAsync.
        InvokeAsync(() =>
        {
            Dialogs.Add(dialog);
            StateHasChanged();
        });
    }

    private void HandleCloseDialog(Guid id)
    {
        // Guid.Empty stands for closing every dialog at once.
        if (id == Guid.Empty)
        {
            InvokeAsync(() =>
            {
                Dialogs.Clear();
                StateHasChanged();
            });
        }
        else
        {
            InvokeAsync(() => RemoveDialog(id));
        }
    }

    /// <summary>
    /// An unknown id does nothing and triggers no re-render. This makes a second removal of the
    /// same id, from the service and from the dialog's own OnClose, harmless.
    /// </summary>
    protected void RemoveDialog(Guid id)
    {
        var dialog = Dialogs.FirstOrDefault(d => d.Id == id);
        if (dialog != null)
        {
            Dialogs.Remove(dialog);
            InvokeAsync(StateHasChanged);
        }
    }

    public override void Dispose()
    {
        DialogService.OnShow -= HandleShowDialog;
        DialogService.OnClose -= HandleCloseDialog;
        base.Dispose();
    }
}
