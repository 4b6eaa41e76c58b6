using Microsoft.Extensions.DependencyInjection;
using Bunit.TestDoubles;
using RalvoVio.UI.Services;

namespace RalvoVio.UI.Tests;

/// <summary>
/// A bUnit context wired the way an app wires the library: AddRalvoVioUIServices() and a
/// JS runtime that answers every call the components make. PersistentComponentState stands for
/// the one AddRazorComponents() registers in an app.
/// </summary>
public abstract class LibraryTestContext : BunitContext
{
    protected BunitPersistentComponentState PersistentState { get; }

    protected LibraryTestContext()
    {
        PersistentState = AddBunitPersistentComponentState();
        Services.AddRalvoVioUIServices();
        JSInterop.Mode = JSRuntimeMode.Loose;
    }
}
