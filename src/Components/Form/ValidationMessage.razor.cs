using System.Collections.Generic;
using System.Linq;
using RalvoVio.UI.Builders;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System;
using System.Linq.Expressions;

namespace RalvoVio.UI.Components.Form;

/// <summary>
/// Componente ValidationMessage per visualizzare messaggi di validazione real-time.
/// Si integra con EditContext e FieldIdentifier.
/// </summary>
/// <typeparam name="TValue">Tipo del valore del campo</typeparam>
public partial class ValidationMessage<TValue> : ComponentBase, IDisposable
{
    /// <summary>
    /// Espressione che identifica il campo da validare
    /// </summary>
    [Parameter, EditorRequired]
    public Expression<Func<TValue>> For { get; set; } = default!;

    /// <summary>
    /// EditContext cascaded (fornito da EditForm o Form componente)
    /// </summary>
    [CascadingParameter]
    private EditContext EditContext { get; set; } = default!;

    /// <summary>
    /// Dimensione del testo del messaggio
    /// </summary>
    [Parameter]
    public Size Size { get; set; } = Size.Sm;

    /// <summary>
    /// CSS class aggiuntive
    /// </summary>
    [Parameter]
    public string? Class { get; set; }

    /// <summary>
    /// Mostra un'icona (IconTemplate o l'icona di errore della libreria) accanto a ogni messaggio
    /// </summary>
    [Parameter]
    public bool ShowIcon { get; set; } = false;

    /// <summary>
    /// Template personalizzato per l'icona
    /// </summary>
    [Parameter]
    public RenderFragment? IconTemplate { get; set; }

    /// <summary>
    /// Messaggi di validazione correnti
    /// </summary>
    protected IEnumerable<string> Messages
    {
        // Read twice per render by the markup, once for Any and once for the loop.
        get
        {
            if (EditContext == null || For == null)
                return Enumerable.Empty<string>();

            // Materialized so both reads see the same message set.
            return EditContext.GetValidationMessages(_fieldIdentifier).ToList();
        }
    }

    /// <summary>
    /// Classi CSS computate per il messaggio
    /// </summary>
    protected string? ComputedClass => new CssBuilder()
        .AddClass("mt-1")
        // Colori semantici
        .AddClass("text-error-600 dark:text-error-400")
        // Size
        .AddClass(TextSizeClasses.GetValueOrDefault(Size, "text-sm"))
        // Consumer class
        .AddClass(Class)
        .Build();

    #region Dictionary statici per classi CSS

    private static readonly Dictionary<Size, string> TextSizeClasses = new()
    {
        [Size.Xs] = "text-xs",
        [Size.Sm] = "text-sm",
        [Size.Md] = "text-base",
        [Size.Lg] = "text-lg",
        [Size.Xl] = "text-xl"
    };

    #endregion

    private EditContext? _previousEditContext;
    private Expression<Func<TValue>>? _previousFor;
    private FieldIdentifier _fieldIdentifier;

    /// <summary>
    /// Resubscribes only when the cascaded EditContext or the For expression instance changes,
    /// keeping exactly one subscription.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (EditContext == null)
        {
            throw new InvalidOperationException(
                "ValidationMessage requires a cascading parameter of type EditContext.");
        }

        if (For == null)
        {
            throw new InvalidOperationException(
                "ValidationMessage requires a value for the For parameter.");
        }

        // Gestisci cambio di EditContext o For
        if (EditContext != _previousEditContext || For != _previousFor)
        {
            // Must run before _previousEditContext is overwritten, since it unsubscribes from the
            // stored previous context.
            DetachValidationStateChangedListener();

            // Cached because building it from the expression on every Messages read would be
            // costly.
            _fieldIdentifier = FieldIdentifier.Create(For);
            _previousEditContext = EditContext;
            _previousFor = For;

            // Without this subscription, messages added by validation would not appear until some
            // other re-render.
            EditContext.OnValidationStateChanged += OnValidationStateChanged;
        }
    }

    private void OnValidationStateChanged(object? sender, ValidationStateChangedEventArgs e)
    {
        // Every validation change in the context re-renders each message component, even for
        // fields other than this one.
        StateHasChanged();
    }

    private void DetachValidationStateChangedListener()
    {
        if (_previousEditContext != null)
        {
            _previousEditContext.OnValidationStateChanged -= OnValidationStateChanged;
        }
    }

    public void Dispose()
    {
        DetachValidationStateChangedListener();
    }
}
