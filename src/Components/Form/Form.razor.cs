using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalvoVio.UI.Builders;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;

namespace RalvoVio.UI.Components.Form;

/// <summary>
/// Componente Form generico per la creazione di form type-safe.
/// Wrapper su EditForm di Blazor con supporto per validazione e layout avanzato.
/// </summary>
/// <typeparam name="TModel">Tipo del modello del form</typeparam>
public partial class Form<TModel> : ComponentBase
{
    /// <summary>
    /// Modello del form
    /// </summary>
    [Parameter, EditorRequired]
    public TModel Model { get; set; } = default!;

    /// <summary>
    /// Contenuto del form (campi)
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Callback when any field value changes.
    /// Receives FieldChangedEventArgs with the changed field information.
    /// </summary>
    [Parameter]
    public EventCallback<FieldChangedEventArgs> OnFieldChanged { get; set; }

    /// <summary>
    /// Callback when the form changes (any field in the EditContext).
    /// Receives the EditContext.
    /// </summary>
    [Parameter]
    public EventCallback<EditContext> OnFormChanged { get; set; }

    /// <summary>
    /// Callback when the form is submitted and is valid
    /// </summary>
    [Parameter]
    public EventCallback<EditContext> OnValidSubmit { get; set; }

    /// <summary>
    /// Callback when the form is submitted and is invalid
    /// </summary>
    [Parameter]
    public EventCallback<EditContext> OnInvalidSubmit { get; set; }

    /// <summary>
    /// Callback when the cancel button is clicked
    /// </summary>
    [Parameter]
    public EventCallback OnCancel { get; set; }

    /// <summary>
    /// Mostra il sommario degli errori di validazione
    /// </summary>
    [Parameter]
    public bool ShowValidationSummary { get; set; } = false;

    /// <summary>
    /// Mostra il pulsante submit
    /// </summary>
    [Parameter]
    public bool ShowSubmitButton { get; set; } = true;

    /// <summary>
    /// Testo del pulsante submit
    /// </summary>
    [Parameter]
    public string SubmitButtonText { get; set; } = "Invia";

    /// <summary>
    /// Testo del pulsante submit durante l'invio
    /// </summary>
    [Parameter]
    public string SubmitButtonTextLoading { get; set; } = "Invio in corso...";

    /// <summary>
    /// Contenuto personalizzato del pulsante submit (sovrascrive il testo)
    /// </summary>
    [Parameter]
    public RenderFragment? SubmitButtonContent { get; set; }

    /// <summary>
    /// Disabilita il pulsante submit
    /// </summary>
    [Parameter]
    public bool SubmitDisabled { get; set; } = false;

    /// <summary>
    /// Mostra il pulsante cancel
    /// </summary>
    [Parameter]
    public bool ShowCancelButton { get; set; } = false;

    /// <summary>
    /// Testo del pulsante cancel
    /// </summary>
    [Parameter]
    public string CancelButtonText { get; set; } = "Annulla";

    /// <summary>
    /// Contenuto personalizzato del pulsante cancel
    /// </summary>
    [Parameter]
    public RenderFragment? CancelButtonContent { get; set; }

    /// <summary>
    /// Layout del form
    /// - Vertical: campi impilati verticalmente (default)
    /// - Horizontal: campi affiancati orizzontalmente
    /// </summary>
    [Parameter]
    public FormLayout Layout { get; set; } = FormLayout.Vertical;

    /// <summary>
    /// Spacing tra i campi del form
    /// </summary>
    [Parameter]
    public Spacing FieldSpacing { get; set; } = Spacing.MD;

    /// <summary>
    /// Colore del pulsante submit
    /// </summary>
    [Parameter]
    public Color SubmitButtonColor { get; set; } = Color.Primary;

    /// <summary>
    /// Dimensione del pulsante submit
    /// </summary>
    [Parameter]
    public Size ButtonSize { get; set; } = Size.Md;

    /// <summary>
    /// Use FluentValidationAdapter for validation
    /// </summary>
    [Parameter]
    public bool UseFluentValidation { get; set; } = true;

    /// <summary>
    /// CSS class aggiuntive per il form
    /// </summary>
    [Parameter]
    public string? Class { get; set; }

    /// <summary>
    /// Stile inline per il form
    /// </summary>
    [Parameter]
    public string? Style { get; set; }

    /// <summary>
    /// Mostra uno spinner nel pulsante submit durante l'invio
    /// </summary>
    [Parameter]
    public bool ShowSubmitSpinner { get; set; } = true;

    /// <summary>
    /// Gets a value indicating whether the form is currently submitting.
    /// Used to disable the submit button during submit.
    /// </summary>
    protected bool IsSubmitting { get; set; } = false;

    /// <summary>
    /// Gestisce il submit del form
    /// </summary>
    private async Task HandleValidSubmit(EditContext editContext)
    {
        // Set before awaiting the callback so the button renders disabled and shows the loading
        // text while the handler runs, blocking a second submit.
        IsSubmitting = true;
        // Needed because the component does not re-render on its own until the awaited handler
        // yields.
        StateHasChanged();

        try
        {
            await OnValidSubmit.InvokeAsync(editContext);
        }
        finally
        {
            // Reset in finally so a throwing OnValidSubmit handler never leaves the submit and
            // cancel buttons disabled.
            IsSubmitting = false;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Gestisce il submit non valido
    /// </summary>
    private async Task HandleInvalidSubmit(EditContext editContext)
    {
        // Unlike a valid submit, IsSubmitting is not touched here, so the buttons stay enabled
        // after a failed validation.
        await OnInvalidSubmit.InvokeAsync(editContext);
    }

    /// <summary>
    /// Gestisce il click sul cancel
    /// </summary>
    private async Task HandleCancel()
    {
        await OnCancel.InvokeAsync();
    }

    /// <summary>
    /// Classi CSS computate per il form
    /// </summary>
    protected string? ComputedFormClass => new CssBuilder()
        .AddClass(LayoutClasses.GetValueOrDefault(Layout))
        .AddClass(SpacingClasses.GetValueOrDefault(FieldSpacing))
        .AddClass("w-full")
        .AddClass(Class)
        .Build();

    /// <summary>
    /// Classi CSS computate per il sommario errori
    /// </summary>
    protected string? ComputedValidationSummaryClass => new CssBuilder()
        .AddClass("mb-4 p-4 rounded-lg")
        .AddClass("bg-error-50 dark:bg-error-900/20")
        .AddClass("border border-error-200 dark:border-error-800")
        .AddClass("text-error-800 dark:text-error-200")
        .Build();

    /// <summary>
    /// Classi CSS computate per il container dei pulsanti submit
    /// </summary>
    protected string? ComputedSubmitContainerClass => new CssBuilder()
        .AddClass("flex items-center gap-3")
        .AddClass("mt-6")
        .Build();

    /// <summary>
    /// Classi CSS computate per il pulsante submit
    /// </summary>
    protected string? ComputedSubmitButtonClass => new CssBuilder()
        .AddClass("inline-flex items-center justify-center")
        .AddClass("font-medium rounded-lg")
        .AddClass("transition-colors duration-150")
        .AddClass("focus:outline-none focus:ring-2 focus:ring-offset-2")
        .AddClass("disabled:opacity-50 disabled:cursor-not-allowed")
        .AddClass("text-white")
        .AddClass(ButtonColorClasses.GetValueOrDefault(SubmitButtonColor))
        .AddClass(ButtonSizeClasses.GetValueOrDefault(ButtonSize))
        .Build();

    /// <summary>
    /// Classi CSS computate per il pulsante cancel
    /// </summary>
    protected string? ComputedCancelButtonClass => new CssBuilder()
        .AddClass("inline-flex items-center justify-center")
        .AddClass("font-medium rounded-lg")
        .AddClass("transition-colors duration-150")
        .AddClass("focus:outline-none focus:ring-2 focus:ring-offset-2")
        .AddClass("disabled:opacity-50 disabled:cursor-not-allowed")
        .AddClass("bg-white dark:bg-neutral-800")
        .AddClass("text-neutral-700 dark:text-neutral-300")
        .AddClass("border border-neutral-300 dark:border-neutral-600")
        .AddClass("hover:bg-neutral-50 dark:hover:bg-neutral-700")
        .AddClass("focus:ring-neutral-500")
        .AddClass(ButtonSizeClasses.GetValueOrDefault(ButtonSize))
        .Build();

    #region Dictionary statici per classi CSS

    /// <summary>
    /// Lookups use GetValueOrDefault, so an enum value missing from one of these maps adds no class
    /// rather than throwing.
    /// </summary>
    private static readonly Dictionary<FormLayout, string> LayoutClasses = new()
    {
        [FormLayout.Vertical] = "flex flex-col",
        [FormLayout.Horizontal] = "flex flex-row flex-wrap"
    };

    private static readonly Dictionary<Spacing, string> SpacingClasses = new()
    {
        [Spacing.None] = "gap-0",
        [Spacing.XXS] = "gap-0.5",
        [Spacing.XS] = "gap-1",
        [Spacing.SM] = "gap-2",
        [Spacing.MD] = "gap-4",
        [Spacing.LG] = "gap-6",
        [Spacing.XL] = "gap-8",
        [Spacing.XXL] = "gap-10"
    };

    private static readonly Dictionary<Color, string> ButtonColorClasses = new()
    {
        [Color.Default] = "bg-neutral-600 hover:bg-neutral-700 focus:ring-neutral-500",
        [Color.Primary] = "bg-primary-600 hover:bg-primary-700 focus:ring-primary-500",
        [Color.Secondary] = "bg-neutral-600 hover:bg-neutral-700 focus:ring-neutral-500",
        [Color.Success] = "bg-success-600 hover:bg-success-700 focus:ring-success-500",
        [Color.Warning] = "bg-warning-600 hover:bg-warning-700 focus:ring-warning-500",
        [Color.Danger] = "bg-error-600 hover:bg-error-700 focus:ring-error-500",
        [Color.Info] = "bg-info-600 hover:bg-info-700 focus:ring-info-500"
    };

    private static readonly Dictionary<Size, string> ButtonSizeClasses = new()
    {
        [Size.Xs] = "px-2.5 py-1.5 text-xs",
        [Size.Sm] = "px-3 py-2 text-sm",
        [Size.Md] = "px-4 py-2 text-base",
        [Size.Lg] = "px-5 py-2.5 text-lg",
        [Size.Xl] = "px-6 py-3 text-xl"
    };

    #endregion

    /// <summary>
    /// EditContext del form
    /// </summary>
    protected EditContext? ResolvedEditContext { get; private set; }

    /// <summary>
    /// EditContext override. If set, it will be used instead of creating a new one.
    /// </summary>
    [Parameter]
    public EditContext? EditContext { get; set; }

    /// <summary>
    /// The current EditContext, either from FormReference or the EditContext parameter.
    /// </summary>
    public EditContext? CurrentEditContext => FormReference?.EditContext ?? EditContext;

    /// <summary>
    /// Reference to the internal EditForm
    /// </summary>
    protected EditForm? FormReference { get; set; }

    /// <summary>
    /// True once OnFormChanged has fired for the current EditContext; reset on each detach so a new
    /// context reports its first change again.
    /// </summary>
    private bool _formChangedNotified = false;
    private EventHandler<FieldChangedEventArgs>? _fieldChangedHandler;
    /// <summary>
    /// Kept by reference so a parent re-render with the same model instance reuses the existing
    /// EditContext and its validation messages.
    /// </summary>
    private TModel? _lastModel;
    /// <summary>
    /// Remembers the last explicit EditContext seen, so switching back from it to Model alone
    /// forces a fresh context.
    /// </summary>
    private EditContext? _lastEditContextParam;

    /// <summary>
    /// Resolves which EditContext the form uses, keeping the event subscription on exactly one
    /// context and swapping it only when the context changes.
    /// </summary>
    protected override void OnParametersSet()
    {
        // Determina quale EditContext usare:
        // Priorità: 1) EditContext param (se settato e cambiato) 2) Model (se diverso) 3) ResolvedEditContext current
        EditContext? newEditContext = null;

        if (EditContext != null)
        {
            // Se c'è un EditContext esplicito, usalo (ha priorità)
            newEditContext = EditContext;
        }
        else if (Model != null)
        {
            // Se c'è un Model, usa lo stesso EditContext se è uguale, altrimenti creane uno nuovo
            if (_lastModel == null || !ReferenceEquals(_lastModel, Model) || _lastEditContextParam != null)
            {
                // A new instance drops all messages and modified-field state of the previous one.
                newEditContext = new EditContext(Model);
                _lastModel = Model;
                _lastEditContextParam = null;
            }
            else
            {
                // Stesso modello e nessun EditContext param, mantieni l'EditContext corrente
                newEditContext = ResolvedEditContext;
            }
        }

        // Se EditContext esplicito è cambiato, usalo indipendentemente dall'ordine di settaggio
        if (EditContext != null && EditContext != _lastEditContextParam)
        {
            // Covers a parameter set whose EditContext differs from the last one; it always
            // overrides the Model-derived context.
            newEditContext = EditContext;
            _lastEditContextParam = EditContext;
        }

        // Riattacca gli eventi se l'EditContext è cambiato
        if (newEditContext != ResolvedEditContext)
        {
            // Order matters: detach must run against the old ResolvedEditContext before it is
            // replaced, or the old handler stays subscribed.
            DetachEditContextHandlers();
            ResolvedEditContext = newEditContext;
            AttachEditContextHandlers();
        }
    }

    private void AttachEditContextHandlers()
    {
        if (ResolvedEditContext != null)
        {
            // Stored in a field so the same delegate instance can later be removed with -=.
            _fieldChangedHandler = async (sender, args) =>
            {
                // Guards OnFormChanged to the first field change only; later edits raise only
                // OnFieldChanged. The flag is taken before the await, so a change made while the
                // parent's handler runs is not a first change too.
                var firstChange = !_formChangedNotified;
                _formChangedNotified = true;
                await OnFieldChanged.InvokeAsync(args);
                
                if (firstChange)
                {
                    // Passes the context that raised the change, even if a new one was swapped in
                    // during the await.
                    await OnFormChanged.InvokeAsync((EditContext)sender!);
                }
            };
            
            ResolvedEditContext.OnFieldChanged += _fieldChangedHandler;
            ResolvedEditContext.OnValidationStateChanged += OnValidationStateChanged;
        }
    }

    /// <summary>
    /// Re-renders the form so the validation summary box appears and disappears with its messages.
    /// </summary>
    private void OnValidationStateChanged(object? sender, ValidationStateChangedEventArgs e)
    {
        if (ShowValidationSummary)
        {
            StateHasChanged();
        }
    }

    private void DetachEditContextHandlers()
    {
        if (ResolvedEditContext != null && _fieldChangedHandler != null)
        {
            ResolvedEditContext.OnFieldChanged -= _fieldChangedHandler;
            ResolvedEditContext.OnValidationStateChanged -= OnValidationStateChanged;
        }
        // Cleared even when no context was attached, so a stale handler is never removed from a
        // different context later.
        _fieldChangedHandler = null;
        _formChangedNotified = false;
    }

    /// <summary>
    /// Submette il form manualmente
    /// </summary>
    public async Task SubmitAsync()
    {
        // With no resolved context this is a no-op, raising neither the valid nor the invalid
        // callback.
        if (ResolvedEditContext != null)
        {
            // Validate raises OnValidationRequested, so the FluentValidation adapter fills the
            // message store before the result is read.
            if (ResolvedEditContext.Validate())
            {
                await HandleValidSubmit(ResolvedEditContext);
            }
            else
            {
                await HandleInvalidSubmit(ResolvedEditContext);
            }
        }
    }
}
