/*
 * Drives the dialog and toast services through their rendered containers and checks what the
 * markup shows. It covers confirm and alert flows, options turned into classes, a single run of
 * the callbacks on a double click, awaitable dialogs that complete with the result given however
 * they close, and toasts that leave after their duration. Tests fetch DialogService and
 * ToastService from the context's services and open dialogs or toasts inside the renderer's
 * InvokeAsync. They then poll with WaitForAssertion up to Wait, because showing, fading and
 * closing finish after the call returns.
 */
using AngleSharp.Dom;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using RalvoVio.UI.Components.Dialog;
using RalvoVio.UI.Components.Toast;
using RalvoVio.UI.Enums;
using RalvoVio.UI.Services;

namespace RalvoVio.UI.Tests;

public class DialogToastTests : LibraryTestContext
{
    /// <summary>
    /// This is the upper bound for the WaitForAssertion and WaitAsync calls here. A check passes as
    /// soon as its condition holds, so this only limits how long a failing test hangs.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(3);

    private DialogService Dialogs => Services.GetRequiredService<DialogService>();
    private ToastService Toasts => Services.GetRequiredService<ToastService>();

    /// <summary>
    /// Visibility is judged by the opacity-100 class, so a dialog that is in the markup but has not
    /// yet faded in does not count as shown.
    /// </summary>
    private static bool Visible(IElement e) => e.ClassList.Contains("opacity-100");

    /// <summary>
    /// Matches buttons by their trimmed text and clicks the first match; First throws when no
    /// button has that text, which fails the test.
    /// </summary>
    private static void ClickButton(IRenderedComponent<DialogContainer> cut, string text) =>
        cut.FindAll("button").First(b => b.TextContent.Trim() == text).Click();

    // J2: Confirm's confirm button runs onConfirm and closes it; an Alert opened there shows.
    [Fact]
    public async Task Confirm_ConfirmClickRunsOnConfirm_AndAnAlertOpenedFromItIsVisible()
    {
        var cut = Render<DialogContainer>();
        var confirmed = false;
        // Confirm runs on the renderer's dispatcher, and its onConfirm callback itself opens an
        // Alert, so the second dialog is raised while the first is being closed.
        await cut.InvokeAsync(() => Dialogs.Confirm("Delete", "Sure?", onConfirm: () =>
        {
            confirmed = true;
            Dialogs.Alert("Done", "Deleted");
        }));
        cut.WaitForAssertion(() => Assert.True(Visible(cut.Find("[role=dialog]"))), Wait);

        ClickButton(cut, "Confirm");

        cut.WaitForAssertion(() =>
        {
            // Assert.Single requires that the confirm dialog is gone and only the Alert is left,
            // visible and showing its body text.
            var dialog = Assert.Single(cut.FindAll("[role=dialog]"));
            Assert.Contains("Deleted", dialog.TextContent);
            Assert.True(Visible(dialog));
        }, Wait);
        Assert.True(confirmed);
    }

    [Fact]
    public async Task Dialog_TakesFocusForEscape_LabelsItselfByItsTitle_AndAppliesOptions()
    {
        var cut = Render<DialogContainer>();
        await cut.InvokeAsync(() => Dialogs.Show("Title", "Body", new DialogOptions
        {
            Color = Color.Danger, Rounded = Rounded.Sm, Shadow = Shadow.Md, BlurBackdrop = true
        }));
        cut.WaitForAssertion(() => Assert.True(Visible(cut.Find("[role=dialog]"))), Wait);

        var dialog = cut.Find("[role=dialog]");
        // Focus is checked through the JS interop log, by looking for a call to Blazor's internal
        // focus helper rather than at any DOM state.
        cut.WaitForAssertion(() => Assert.Contains(JSInterop.Invocations, i => i.Identifier == "Blazor._internal.domWrapper.focus"), Wait);
        // aria-labelledby holds an element id, and looking that id up must reach the element with
        // the title text.
        Assert.Equal("Title", cut.Find("#" + dialog.GetAttribute("aria-labelledby")).TextContent);
        Assert.Contains("backdrop-blur-sm", dialog.ClassList);
        var content = dialog.FirstElementChild!.ClassList;
        Assert.Contains("rounded-sm", content);
        Assert.Contains("shadow-md", content);
        // Color.Danger is expected to appear on the content element as the error-600 border class.
        Assert.Contains("border-error-600", content);

        // Escape is sent to the dialog element itself, with no button involved.
        dialog.KeyDown(new KeyboardEventArgs { Key = "Escape" });
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("[role=dialog]")), Wait);
    }

    [Fact]
    public async Task Dialog_DoubleClickOnConfirm_ConfirmsAndClosesOnce()
    {
        var cut = Render<DialogContainer>();
        int confirms = 0, closes = 0;
        await cut.InvokeAsync(() => Dialogs.Show(new DialogOptions
        {
            Title = "T", OnConfirm = () => confirms++, OnClose = () => closes++
        }));
        cut.WaitForAssertion(() => Assert.True(Visible(cut.Find("[role=dialog]"))), Wait);

        // The two clicks come back to back with no wait between them; the expected (1, 1) means
        // the second click must run neither callback again.
        ClickButton(cut, "Confirm");
        ClickButton(cut, "Confirm");

        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("[role=dialog]")), Wait);
        Assert.Equal((1, 1), (confirms, closes));
    }

    // A show raised on another thread while the renderer is busy joins the list on the renderer.
    [Fact]
    public async Task Containers_ShowFromAnotherThreadWhileTheRendererIsBusy_JoinOnTheRenderer()
    {
        var dialogs = Render<DialogContainer>();
        var toasts = Render<ToastContainer>();
        await dialogs.InvokeAsync(() =>
        {
            // The other thread shows a dialog and a toast while this lambda holds the renderer,
            // and Join blocks until both calls have returned.
            var other = new Thread(() => { Dialogs.Show("Other", "thread"); Toasts.Info("Other thread", duration: 0); });
            other.Start();
            other.Join();
            Dialogs.Show("Renderer", "thread");
            Toasts.Info("Renderer thread", duration: 0);
            // While the lambda still runs, only one dialog and one toast are in the markup; the
            // other pair is expected to appear once the renderer is free, giving two of each.
            Assert.Single(dialogs.FindAll("[role=dialog]"));
            Assert.Single(toasts.FindAll("[role=alert]"));
        });
        dialogs.WaitForAssertion(() => Assert.Equal(2, dialogs.FindAll("[role=dialog]").Count), Wait);
        toasts.WaitForAssertion(() => Assert.Equal(2, toasts.FindAll("[role=alert]").Count), Wait);
    }

    // J3: ConfirmAsync completes with the button clicked.
    [Fact]
    public async Task ConfirmAsync_CompletesWithTheClickedButton()
    {
        var cut = Render<DialogContainer>();
        Task<DialogResult> task = null!;
        // The task is assigned inside the dispatcher call; ConfirmAsync returns a task that is
        // still pending until a button is clicked.
        await cut.InvokeAsync(() => { task = Dialogs.ConfirmAsync("Delete", "Sure?", "Yes", "No"); });
        cut.WaitForAssertion(() => Assert.True(Visible(cut.Find("[role=dialog]"))), Wait);

        ClickButton(cut, "No");

        // No is the cancel text passed to ConfirmAsync, so clicking it must yield Cancel;
        // WaitAsync turns a task that never completes into a timeout failure.
        Assert.Equal(DialogResult.Cancel, await task.WaitAsync(Wait));
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("[role=dialog]")), Wait);
    }

    [Fact]
    public async Task AwaitableDialogs_ClosedByCode_CompleteOnceWithTheResultGiven()
    {
        var ids = new List<Guid>();
        // No container is rendered here; OnShow reports each new dialog, and ids[^1] is the Id of
        // the dialog shown last, which the test then closes in code.
        Dialogs.OnShow += d => ids.Add(d.Id);

        var confirm = Dialogs.ConfirmAsync("Delete", "Sure?");
        Dialogs.Close(ids[^1]);
        // Close without a value completes a confirm with Cancel.
        Assert.Equal(DialogResult.Cancel, await confirm.WaitAsync(Wait));

        var alert = Dialogs.AlertAsync("Note", "Read");
        Dialogs.CloseWithResult(ids[^1], DialogResult.Ok);
        Assert.Equal(DialogResult.Ok, await alert.WaitAsync(Wait));

        var picked = Dialogs.ShowAsync<int>(new DialogOptions { Title = "Pick" });
        Dialogs.CloseWithResult(ids[^1], 42);
        var result = await picked.WaitAsync(Wait);
        // CloseWithResult with a value marks the typed result as confirmed and carries 42.
        Assert.True(result.IsConfirmed);
        Assert.Equal(42, result.Value);

        var viaClose = Dialogs.ShowAsync<int>(new DialogOptions { Title = "Pick" });
        Dialogs.Close(ids[^1], 7);
        // Close with a value behaves like CloseWithResult for a typed dialog and returns 7.
        Assert.Equal(7, (await viaClose.WaitAsync(Wait)).Value);

        var closedAll = Dialogs.ShowAsync<int>(new DialogOptions { Title = "Pick" });
        Dialogs.CloseAll();
        // CloseAll completes a pending typed dialog as cancelled.
        Assert.True((await closedAll.WaitAsync(Wait)).IsCancelled);
    }

    [Fact]
    public async Task AwaitableDialog_ClosedInsideOnShow_StillCompletes()
    {
        // The handler closes each dialog from inside OnShow, before ShowAsync has handed back its
        // task, and that task must still complete, as cancelled.
        Dialogs.OnShow += d => Dialogs.Close(d.Id);
        Assert.True((await Dialogs.ShowAsync<string>(new DialogOptions()).WaitAsync(Wait)).IsCancelled);
    }

    // J4: a toast with a short duration leaves by itself; its progress bar steps with its updates.
    [Fact]
    public async Task Toast_AutoDismissesAfterItsDuration()
    {
        var cut = Render<ToastContainer>();
        await cut.InvokeAsync(() => Toasts.Success("Saved", duration: 200));

        cut.WaitForAssertion(() => Assert.Contains("Saved", cut.Find("[role=alert]").TextContent), Wait);
        // The progress bar's inline style carries the transition duration it steps with, which is
        // 50ms for this 200 ms toast.
        Assert.Contains("transition-duration: 50ms", cut.Find("[role=alert] [style]").GetAttribute("style"));
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("[role=alert]")), Wait);
    }

    [Fact]
    public async Task Toasts_PastMaxToasts_TheNewestDoesNotInheritTheDroppedTimer()
    {
        // Two containers observe the same service. cut keeps one toast, so Old is dropped when New
        // arrives, while all keeps both and shows when Old's timer has run out.
        var cut = Render<ToastContainer>(p => p.Add(c => c.MaxToasts, 1));
        var all = Render<ToastContainer>();
        await cut.InvokeAsync(() => Toasts.Info("Old", duration: 200));
        await cut.InvokeAsync(() => Toasts.Info("New", duration: 0));

        // Once the dropped toast's timer has run out where it is still shown, it has run out here too.
        all.WaitForAssertion(() => Assert.DoesNotContain("Old", all.Markup), Wait);

        var toast = Assert.Single(cut.FindAll("[role=alert]"));
        Assert.Contains("New", toast.TextContent);
        // New must still be present and must not be fading; opacity-0 here would mean it took over
        // the dropped toast's timer.
        Assert.DoesNotContain("opacity-0", toast.ClassList);
    }
}
