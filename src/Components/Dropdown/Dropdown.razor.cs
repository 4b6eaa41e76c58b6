using RalvoVio.UI.Builders;
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Constants;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace RalvoVio.UI.Components.Dropdown;

/// <summary>
/// Dropdown generico che supporta qualsiasi tipo di oggetto dalla lista.
/// Supporta la selezione di oggetti complessi con proprietà custom per nome e valore.
/// Supporta anche l'utilizzo come semplice menu di azioni quando utilizzato senza parametro Value.
/// </summary>
/// <typeparam name="T">Il tipo di oggetto nella lista</typeparam>
public partial class Dropdown<T> : InputComponentBase<T>, IAsyncDisposable
{
    /// <summary>
    /// This fires on every selectable item click after the value change has been handled, so the
    /// component also works as an action menu with no Value bound.
    /// </summary>
    [Parameter]
    public EventCallback<T> OnItemClick { get; set; }
    /// <summary>
    /// Lista degli oggetti da visualizzare nel dropdown.
    /// </summary>
    [Parameter]
    public List<T> Items { get; set; } = new List<T>();

    /// <summary>
    /// Funzione per estrarre il valore (chiave) da un oggetto T.
    /// Se null, usa ToString() come fallback.
    /// </summary>
    /// <example>
    /// ValueSelector = item => item.Id
    /// </example>
    [Parameter]
    public Func<T, string>? ValueSelector { get; set; }

    /// <summary>
    /// Funzione per estrarre il testo visualizzato da un oggetto T.
    /// Se null, usa ToString() come fallback.
    /// </summary>
    /// <example>
    /// TextSelector = item => item.Description
    /// </example>
    [Parameter]
    public Func<T, string>? TextSelector { get; set; }

    /// <summary>
    /// Funzione per estrarre l'icona da un oggetto T (deprecato - usa IconFragmentSelector).
    /// </summary>
    /// <example>
    /// IconSelector = item => item.IconName
    /// </example>
    [Parameter]
    public Func<T, string?>? IconSelector { get; set; }

    /// <summary>
    /// Funzione per estrarre l'icona come RenderFragment da un oggetto T.
    /// Permette di passare componenti Icon strutturati.
    /// </summary>
    /// <example>
    /// IconFragmentSelector = item => builder => {
    ///     builder.OpenComponent&lt;Icon&gt;(0);
    ///     builder.AddAttribute(1, "Name", item.IconName);
    ///     builder.CloseComponent();
    /// }
    /// </example>
    [Parameter]
    public Func<T, RenderFragment?>? IconFragmentSelector { get; set; }

    /// <summary>
    /// Funzione per renderizzare il contenuto template di un oggetto T.
    /// Se specificata, sostituisce il rendering standard dell'item.
    /// </summary>
    /// <example>
    /// TemplateSelector = item => builder => {
    ///     builder.AddContent(0, $"{item.Name} - {item.Description}");
    /// }
    /// </example>
    [Parameter]
    public Func<T, RenderFragment?>? TemplateSelector { get; set; }

    /// <summary>
    /// Funzione per determinare se un oggetto T è disabilitato.
    /// </summary>
    /// <example>
    /// DisabledSelector = item => !item.IsEnabled
    /// </example>
    [Parameter]
    public Func<T, bool>? DisabledSelector { get; set; }

    /// <summary>
    /// Funzione per determinare se un oggetto T deve essere visualizzato come divider.
    /// </summary>
    /// <example>
    /// IsDividerSelector = item => item.Type == "divider"
    /// </example>
    [Parameter]
    public Func<T, bool>? IsDividerSelector { get; set; }

    /// <summary>
    /// Funzione per determinare se un oggetto T deve essere visualizzato come header.
    /// </summary>
    /// <example>
    /// IsHeaderSelector = item => item.Type == "header"
    /// </example>
    [Parameter]
    public Func<T, bool>? IsHeaderSelector { get; set; }

    /// <summary>
    /// Funzione per determinare la classe CSS di un oggetto T.
    /// </summary>
    /// <example>
    /// ItemClassSelector = item => item.IsSpecial ? "special-item" : null
    /// </example>
    [Parameter]
    public Func<T, string?>? ItemClassSelector { get; set; }

    /// <summary>
    /// Testo mostrato sul trigger button oppure se impostato trasforma il
    /// dropdown in un semplice testo non interattivo.
    /// </summary>
    [Parameter] public string? Text { get; set; }
    
    /// <summary>
    /// Testo mostrato sul trigger button.
    /// </summary>
    [Parameter] public string? TriggerText { get; set; }

    /// <summary>
    /// Peso del font per il testo principale del dropdown.
    /// </summary>
    /// <example>LabelFontWeight="FontWeight.Medium"</example>
    [Parameter] public FontWeight? LabelFontWeight { get; set; }

    /// <summary>
    /// Trasformazione del testo per il testo principale del dropdown.
    /// </summary>
    /// <example>LabelTextTransform="TextTransform.UpperCase"</example>
    [Parameter] public TextTransform LabelTextTransform { get; set; }

    /// <summary>
    /// Contenuto personalizzato per il trigger button.
    /// Se impostato, sostituisce completamente il TriggerText.
    /// </summary>
    [Parameter]
    public RenderFragment? TriggerContent { get; set; }

    /// <summary>
    /// Template personalizzato per renderizzare l'oggetto selezionato nel trigger button.
    /// Se impostato, viene utilizzato al posto di TriggerText o testo standard.
    /// </summary>
    [Parameter]
    public RenderFragment<T>? SelectedItemTemplate { get; set; }

    /// <summary>
    /// Contenuto aggiuntivo dopo la lista degli items (utile per pulsanti azione, link, ecc.).
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Variante di stile del trigger button.
    /// </summary>
    [Parameter]
    public Variant Variant { get; set; } = Variant.Solid;

    /// <summary>
    /// Dimensione del trigger button.
    /// </summary>
    [Parameter]
    public Size Size { get; set; } = Size.Md;

    /// <summary>
    /// Intensità dell'ombra dell'input.
    /// </summary>
    [Parameter]
    public Shadow? Shadow { get; set; }

    /// <summary>
    /// Border radius del trigger button.
    /// </summary>
    [Parameter]
    public Rounded Rounded { get; set; } = Rounded.Md;

    /// <summary>
    /// Posizione del menu rispetto al trigger button.
    /// </summary>
    [Parameter]
    public DropdownPlacement Placement { get; set; } = DropdownPlacement.BottomStart;

    /// <summary>
    /// Larghezza del menu (opzionale, es. "200px", "12rem").
    /// </summary>
    [Parameter]
    public string? MenuWidth { get; set; }

    /// <summary>
    /// Larghezza minima del menu (es. "200px", "12rem").
    /// </summary>
    [Parameter]
    public string MenuMinWidth { get; set; } = "200px";

    /// <summary>
    /// Larghezza massima del menu (opzionale).
    /// </summary>
    [Parameter]
    public string? MenuMaxWidth { get; set; }

    /// <summary>
    /// Callback chiamato quando il dropdown si apre.
    /// </summary>
    [Parameter]
    public EventCallback OnOpen { get; set; }

    /// <summary>
    /// Callback chiamato quando il dropdown si chiude.
    /// </summary>
    [Parameter]
    public EventCallback OnClose { get; set; }

    /// <summary>
    /// Chiude automaticamente il dropdown al click su un item (default: true).
    /// </summary>
    [Parameter]
    public bool CloseOnItemClick { get; set; } = true;

    /// <summary>
    /// Abilita la ricerca/autocomplete all'interno della lista (default: false).
    /// Quando abilitato, mostra un campo di testo per filtrare gli items.
    /// </summary>
    [Parameter]
    public bool Searchable { get; set; } = false;

    /// <summary>
    /// Numero massimo di items visibili prima di avere uno scroll (default: 5).
    /// </summary>
    [Parameter]
    public int MaxVisibleItems { get; set; } = 5;

    /// <summary>
    /// Placeholder del campo di ricerca (default: "Cerca...").
    /// </summary>
    [Parameter]
    public string SearchPlaceholder { get; set; } = "Cerca...";

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = default!;

    /// <summary>
    /// IsOpen controls whether the menu is rendered at all, and also the chevron's rotation.
    /// </summary>
    private bool IsOpen { get; set; }
    private double MenuTop { get; set; }
    private double MenuLeft { get; set; }
    private string _searchText = string.Empty;
    private ElementReference _searchInputRef;
    private IJSObjectReference? _jsModule;
    /// <summary>
    /// The JS listener id is null whenever no click-outside listener is registered.
    /// </summary>
    private string? _clickOutsideListenerId;
    private DotNetObjectReference<Dropdown<T>>? _dotNetReference;
    private bool _hasRendered;
    private ElementReference _triggerRef;
    private DropdownValueWrapper? _valueWrapper;
    private ElementReference _dropdownRef;

    /// <summary>
    /// Items filtrati in base al testo di ricerca (se searchable è abilitato).
    /// </summary>
    protected IEnumerable<T> FilteredItems =>
        !Searchable || string.IsNullOrWhiteSpace(_searchText)
            ? Items ?? Enumerable.Empty<T>()
            : Items?.Where(item =>
                GetItemText(item).Contains(_searchText, StringComparison.OrdinalIgnoreCase)) ?? Enumerable.Empty<T>();

    /// <summary>
    /// Indica se il dropdown è in modalità solo-display (parametro Text impostato).
    /// </summary>
    protected bool IsDisplayOnly => !string.IsNullOrEmpty(Text);

    /// <summary>
    /// Testo visualizzato sul trigger button (gestisce la modalità Text, l'oggetto selezionato o la stringa di default).
    /// </summary>
    protected string DisplayText
    {
        // Precedence: Text, the current item's text, TriggerText, Placeholder, then "Seleziona".
        get
        {
            // Modalità solo-display con Text
            if (!string.IsNullOrEmpty(Text))
                return Text;

            // Modalità normale con selezione
            return CurrentValue != null
                ? GetItemText(CurrentValue)
                : TriggerText ?? Placeholder ?? "Seleziona";
        }
    }


    private static readonly Dictionary<DropdownPlacement, string> PlacementClasses = new()
    {
        [DropdownPlacement.BottomStart] = "top-full left-0 mt-1",
        [DropdownPlacement.BottomEnd] = "top-full right-0 mt-1",
        [DropdownPlacement.TopStart] = "bottom-full left-0 mb-1",
        [DropdownPlacement.TopEnd] = "bottom-full right-0 mb-1",
        [DropdownPlacement.LeftStart] = "right-full top-0 mr-1",
        [DropdownPlacement.LeftEnd] = "right-full bottom-0 mr-1",
        [DropdownPlacement.RightStart] = "left-full top-0 ml-1",
        [DropdownPlacement.RightEnd] = "left-full bottom-0 ml-1"
    };

    /// <summary>
    /// Classe CSS per il container esterno.
    /// </summary>
    protected string ComputedContainerClass =>
        new CssBuilder()
            .AddClass("relative")
            .AddClass(Width, !string.IsNullOrEmpty(Width)) // Width solo se specificata
            .AddClass("w-full", string.IsNullOrEmpty(Width)) // Default w-full se Width null/empty
            .AddClass(Class)
            .Build();

    /// <summary>
    /// Classe CSS per l'icona chevron.
    /// </summary>
    protected string ComputedChevronClass =>
        new CssBuilder()
            .AddClass("w-4 h-4")
            .AddClass("transition-transform duration-150")
            .AddClass("rotate-180", IsOpen) // Rotazione quando aperto
            .AddClass("absolute right-3 top-1/2 -translate-y-1/2") // Stessi stili di InputBase
            .Build();

    

    /// <summary>
    /// Classe CSS per le icone di validazione nel Dropdown.
    /// </summary>
    protected string GetDropdownValidationIconClasses(bool isValid)
    {
        // The chevron sits at right-3, so the validation icon goes at right-10 to stay clear of
        // it. The trigger widens its right padding to pr-16 to make room for both.
        return new CssBuilder()
            .AddClass("absolute top-1/2 -translate-y-1/2 flex items-center pointer-events-none z-10")
            .AddClass("right-10") // Dropdown ha chevron a destra (right-3 top-1/2), quindi validation icon a right-10
            .AddClass(isValid ? "text-success-600" : "text-error-600")
            .Build();
    }

    /// <summary>
    /// Classe CSS per il trigger button.
    /// </summary>
    protected string ComputedTriggerClass =>
    new CssBuilder("inline-flex items-center justify-between gap-2 relative")
            .AddClass("transition-all duration-150")
            .AddClass(InputStyling.SizeClasses.GetValueOrDefault(Size))
            .AddClass(InputStyling.DropdownVariantClasses.GetValueOrDefault(Variant))
            .AddClass(InputStyling.RoundedClasses.GetValueOrDefault(Rounded))
            .AddClass(InputStyling.ShadowClasses.GetValueOrDefault(Shadow ?? default))
            .AddClass("w-full") // Fill del container
            .AddClass("focus:outline-none focus:ring-1 focus:ring-primary-500")
            .AddClass("disabled:opacity-50 disabled:cursor-not-allowed", Disabled || IsDisplayOnly || ReadOnly)
            .AddClass(GetValidationBorderClasses())
            // Padding aggiuntivo per icona di validazione
            .AddClass(ShowValidationIcon && ShouldShowValidationState ? "pr-16" : "pr-8")
            .Build();

    /// <summary>
    /// Classe CSS per il container dropdown.
    /// </summary>
    protected string ComputedMenuClass =>
        new CssBuilder("absolute z-50")
            .AddClass(PlacementClasses.GetValueOrDefault(Placement))
            .AddClass("bg-white dark:bg-neutral-800")
            .AddClass("border border-neutral-200 dark:border-neutral-700")
            .AddClass("rounded-lg shadow-md dark:shadow-2xl")
            .AddClass("py-1 overflow-y-auto")
            .AddClass("hidden", !IsOpen)
            .Build();

    /// <summary>
    /// Stile inline per il menu con overflow control.
    /// </summary>
    protected string ComputedMenuStyle
    {
        get
        {
            var styles = new List<string>();

            // Each width entry is emitted only when non-blank; MenuMinWidth defaults to "200px".
            if (!string.IsNullOrWhiteSpace(MenuWidth))
                styles.Add($"width: {MenuWidth}");

            if (!string.IsNullOrWhiteSpace(MenuMinWidth))
                styles.Add($"min-width: {MenuMinWidth}");

            if (!string.IsNullOrWhiteSpace(MenuMaxWidth))
                styles.Add($"max-width: {MenuMaxWidth}");

            // Calcola altezza massima basata su MaxVisibleItems
            // Stima: ogni item ha circa 40px di altezza (py-2 + text-sm + border)
            const int itemHeight = 40;
            // The height is an estimate of 40px per row, e.g. MaxVisibleItems 5 gives "max-height:
            // 200px". The search box and ChildContent sit inside the same box and use part of that
            // height.
            var maxHeight = MaxVisibleItems * itemHeight;
            styles.Add($"max-height: {maxHeight}px");

            return styles.Count > 0
                ? string.Join("; ", styles)
                : string.Empty;
        }
    }

    /// <summary>
    /// Gestisce il click sul trigger button per aprire/chiudere il menu.
    /// </summary>
    protected async Task ToggleDropdownAsync()
    {
        // These are the same three conditions that disable the trigger button in the markup.
        if (Disabled || ReadOnly || IsDisplayOnly) return;

        IsOpen = !IsOpen;

        if (IsOpen)
        {
            // The search is cleared on every open, so a filter left from the last open cannot hide
            // items.
            _searchText = string.Empty; // Reset search on open
            // Order matters: this call imports the JS module, and SetupClickOutsideListenerAsync
            // and FocusSearchInputAsync both return without acting while _jsModule is null. The
            // listener is therefore attached only after positioning has run.
            await CalculateMenuPositionAsync();
            await SetupClickOutsideListenerAsync();

            // Focalizza il campo di ricerca se searchable è abilitato
            if (Searchable)
            {
                // The search input exists only while IsOpen is true, so _searchInputRef is usable
                // only after a render. This is a fixed wait rather than a render signal; a focus
                // failure is swallowed in FocusSearchInputAsync.
                await Task.Delay(100); // Piccolo delay per permettere il rendering
                await FocusSearchInputAsync();
            }

            // OnOpen fires only after positioning, listener setup and search focus have been
            // attempted.
            await OnOpen.InvokeAsync();
        }
        else
        {
            await RemoveClickOutsideListenerAsync();
            await OnClose.InvokeAsync();
        }

        StateHasChanged();
    }

    /// <summary>
    /// Calcola la posizione del menu rispetto al trigger usando JavaScript.
    /// </summary>
    private async Task CalculateMenuPositionAsync()
    {
        try
        {
            // The module is imported on first open only and cached for every later call. It is
            // disposed in DisposeAsync.
            _jsModule ??= await JSRuntime.InvokeAsync<IJSObjectReference>(
                "import", "./_content/RalvoVio.UI/dropdown.js");

            // Placement is sent as its enum name, so renaming enum members changes what the JS
            // function receives.
            var position = await _jsModule.InvokeAsync<DropdownPosition>(
                "calculateDropdownPosition",
                _triggerRef,
                Placement.ToString());

            // If the import or the call throws, both offsets fall back to 0 and opening continues.
            // In that case the listener and focus steps find no module.
            MenuTop = position.Top;
            MenuLeft = position.Left;
        }
        catch (Exception)
        {
            // Fallback: posiziona vicino al trigger usando elementi corretti
            MenuTop = 0; // Usa posizione static del container relativo
            MenuLeft = 0; // Usa posizione static del container relativo
        }
    }

    /// <summary>
    /// Gestisce il click su un item del menu.
    /// </summary>
    protected async Task HandleItemClickAsync(T item)
    {
        // Dividers and headers get no mousedown handler in the markup, but disabled items do. This
        // guard is what keeps disabled entries from being selected.
        if (IsItemDisabled(item) || IsItemDivider(item) || IsItemHeader(item))
            return;

        // The wrapper is updated before HandleValueChangeAsync, so the synthesized ValueExpression
        // already reads the new item during the change.
        SyncWrapperValue(item);
        await HandleValueChangeAsync(item);
        await OnItemClick.InvokeAsync(item);

        if (CloseOnItemClick)
        {
            IsOpen = false;
            await RemoveClickOutsideListenerAsync();
            await OnClose.InvokeAsync();
        }

        StateHasChanged();
    }

    /// <summary>
    /// Ottiene il testo da visualizzare per un item.
    /// </summary>
    protected string GetItemText(T item)
    {
        // This text is used for display and for the case-insensitive search filter. A null item
        // yields an empty string, which never matches a non-blank search.
        return TextSelector != null
            ? TextSelector(item)
            : item?.ToString() ?? string.Empty;
    }

    /// <summary>
    /// Ottiene il valore/chiave per un item.
    /// </summary>
    protected string GetItemValue(T item)
    {
        // Without a ValueSelector the key is ToString(), which feeds the key comparison in
        // IsItemSelected.
        return ValueSelector != null
            ? ValueSelector(item)
            : item?.ToString() ?? string.Empty;
    }

    /// <summary>
    /// Ottiene l'icona per un item (deprecato - usa GetItemIconFragment).
    /// </summary>
    protected string? GetItemIcon(T item)
    {
        return IconSelector?.Invoke(item);
    }

    /// <summary>
    /// Ottiene l'icona come RenderFragment per un item.
    /// </summary>
    protected RenderFragment? GetItemIconFragment(T item)
    {
        return IconFragmentSelector?.Invoke(item);
    }

    /// <summary>
    /// Ottiene il template per renderizzare un item.
    /// </summary>
    protected RenderFragment? GetItemTemplate(T item)
    {
        return TemplateSelector?.Invoke(item);
    }

    /// <summary>
    /// Verifica se un item è disabilitato.
    /// </summary>
    protected bool IsItemDisabled(T item)
    {
        return DisabledSelector?.Invoke(item) ?? false;
    }

    /// <summary>
    /// Verifica se un item è un divider.
    /// </summary>
    protected bool IsItemDivider(T item)
    {
        return IsDividerSelector?.Invoke(item) ?? false;
    }

    /// <summary>
    /// Verifica se un item è un header.
    /// </summary>
    protected bool IsItemHeader(T item)
    {
        return IsHeaderSelector?.Invoke(item) ?? false;
    }

    /// <summary>
    /// Verifica se un item è selezionato.
    /// </summary>
    protected bool IsItemSelected(T item)
    {
        // A null current value means nothing is selected, and no selector is invoked.
        if (CurrentValue == null)
            return false;

        // With a ValueSelector, selection compares key strings, so a different instance with the
        // same key still shows as selected. Without one, default equality applies, which is
        // reference identity for classes that do not override Equals.
        if (ValueSelector != null)
        {
            var itemValue = GetItemValue(item);
            var currentValue = GetItemValue(CurrentValue);
            return itemValue == currentValue;
        }

        return EqualityComparer<T>.Default.Equals(item, CurrentValue);
    }

    /// <summary>
    /// Ottiene la classe CSS per un item del menu.
    /// Per divider, header e items normali gestisce styling appropriato.
    /// </summary>
    protected string GetItemClass(T item)
    {
        // Divider styling
        if (IsItemDivider(item))
        {
            // A divider renders as an empty bordered div and takes no click handler.
            return "my-1 border-t border-neutral-200 dark:border-neutral-700";
        }

        // Header styling
        if (IsItemHeader(item))
        {
            return "px-4 py-2 text-xs font-medium text-neutral-600 dark:text-neutral-400 uppercase tracking-wider";
        }

        // Item normale
        var isSelected = IsItemSelected(item);
        var isDisabled = IsItemDisabled(item);
        // The caller's class is added last, after the selected and disabled classes.
        var itemClass = ItemClassSelector?.Invoke(item);

        return new CssBuilder("flex items-center gap-2 px-4 py-2 text-sm transition-colors duration-150 cursor-pointer")
            .AddClass("text-neutral-700 dark:text-neutral-300 hover:bg-neutral-50 dark:hover:bg-neutral-700", !isDisabled && !isSelected)
            .AddClass("bg-primary-50 dark:bg-primary-950 text-primary-700 dark:text-primary-400 font-medium", isSelected)
            .AddClass("text-neutral-400 dark:text-neutral-600 cursor-not-allowed opacity-60", isDisabled)
            .AddClass(itemClass) // Classe custom dall'utente
            .Build();
    }

    /// <summary>
    /// Configura il listener per click esterni al dropdown.
    /// </summary>
    private async Task SetupClickOutsideListenerAsync()
    {
        try
        {
            if (_jsModule is null) return;

            // One reference is reused across every open and is disposed only in DisposeAsync.
            _dotNetReference ??= DotNetObjectReference.Create(this);

            // The id returned by the JS side is the only handle for removing this listener. While
            // it is null, RemoveClickOutsideListenerAsync skips the call.
            _clickOutsideListenerId = await _jsModule.InvokeAsync<string>(
                "addClickOutsideListener",
                _dropdownRef,
                _dotNetReference,
                nameof(OnClickOutside));
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error setting up click outside listener: {ex.Message}");
        }
    }

    /// <summary>
    /// Rimuove il listener per click esterni.
    /// </summary>
    private async Task RemoveClickOutsideListenerAsync()
    {
        try
        {
            if (_jsModule is not null && !string.IsNullOrEmpty(_clickOutsideListenerId))
            {
                await _jsModule.InvokeVoidAsync(
                    "removeClickOutsideListener",
                    _clickOutsideListenerId);
                // Clearing the id makes a later call, such as the one in DisposeAsync, skip
                // removing the same listener twice.
                _clickOutsideListenerId = null;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Error removing click outside listener: {ex.Message}");
        }
    }

    /// <summary>
    /// Focalizza il campo di input di ricerca tramite JavaScript.
    /// </summary>
    private async Task FocusSearchInputAsync()
    {
        try
        {
            if (_jsModule is not null)
            {
                await _jsModule.InvokeVoidAsync("focusElement", _searchInputRef);
            }
        }
        catch
        {
            // Ignora errori di focus (possono accadere se il componente non è ancora renderizzato)
        }
    }

    /// <summary>
    /// Gestisce l'input nel campo di ricerca.
    /// </summary>
    private void OnSearchInput(ChangeEventArgs e)
    {
        // A null input value becomes empty, which shows the full unfiltered list again.
        _searchText = e.Value?.ToString() ?? string.Empty;
        StateHasChanged();
    }

    /// <summary>
    /// Chiamato da JavaScript quando viene rilevato un click esterno.
    /// </summary>
    [JSInvokable]
    public async Task OnClickOutside()
    {
        // This does nothing while the menu is closed. A click outside can arrive after an item
        // click has already closed the menu, and this path must not fire OnClose a second time.
        if (IsOpen)
        {
            IsOpen = false;
            // The listener is removed before OnClose, so the callback sees no listener left for
            // this open.
            await RemoveClickOutsideListenerAsync();
            await OnClose.InvokeAsync();
            StateHasChanged();
        }
    }

    /// <summary>
    /// OnAfterRenderAsync - segna il completamento del primo render.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Segna che il primo render è stato completato
        if (firstRender && !_hasRendered)
        {
            _hasRendered = true;
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    /// <summary>
    /// DisposeAsync per cleanup quando il componente viene distrutto.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        // The listener is removed while the module is still alive. After that the .NET reference
        // and the module are released, in that order.
        await RemoveClickOutsideListenerAsync();
        _dotNetReference?.Dispose();

        if (_jsModule is not null)
        {
            await _jsModule.DisposeAsync();
        }
    }

    /// <summary>
    /// Override di SetParametersAsync per intercettare Value e ValueExpression.
    /// Se ValueExpression è null, crea una versione wrapper per il binding.
    /// </summary>
 
    public override Task SetParametersAsync(ParameterView parameters)
    {
        // Controlla se ValueExpression viene passata
        var hasValueExpression = parameters.TryGetValue<Expression<Func<T>>>(nameof(ValueExpression), out _);
        var hasValueChanged = parameters.TryGetValue<EventCallback<T>>(nameof(ValueChanged), out _);

        // When the caller binds no ValueExpression, as in plain action-menu use, the component
        // builds its own pointing at a private wrapper. The base class therefore always receives
        // an expression. The other branch leaves the whole parameter flow to the base.
        if (!hasValueExpression)
        {
            // Non impostare prima Value, usa SetParameterProperties per avere tutti i parametri
            parameters.SetParameterProperties(this);

            // Ora Value è impostato, crea il wrapper (solo al primo set)
            if (_valueWrapper is null)
            {
                // The wrapper is created once and reused. ValueExpression closes over
                // _valueWrapper, so replacing the instance on a later parameter update would leave
                // an older expression reading a stale object.
                _valueWrapper = new DropdownValueWrapper();
            }

            // Sincronizza il wrapper con Value corrente
            _valueWrapper.Value = Value;

            // Imposta manualmente la ValueExpression
            ValueExpression = () => _valueWrapper.Value;

            // Imposta manualmente la ValueChanged per sincronizzare il wrapper
            if (hasValueChanged)
            {
                // Se l'utente ha fornito una ValueChanged, la uso come callback aggiuntivo
                var originalCallback = ValueChanged;
                // The wrapper and Value are updated before the caller's callback runs, so the
                // callback sees the component already holding the new value.
                ValueChanged = EventCallback.Factory.Create<T>(this, async (T newValue) =>
                {
                    _valueWrapper.Value = newValue;
                    Value = newValue;

                    // Chiama il callback originale se esiste
                    if (originalCallback.HasDelegate)
                    {
                        await originalCallback.InvokeAsync(newValue);
                    }
                });
            }
            else
            {
                // Se non c'è callback utente, crea solo quello interno
                ValueChanged = EventCallback.Factory.Create<T>(this, (T newValue) =>
                {
                    _valueWrapper.Value = newValue;
                    Value = newValue;
                });
            }

            // Chiama OnParametersSet manualmente
            return base.SetParametersAsync(ParameterView.Empty);
        }

        // Se ValueExpression è stata fornita, lascia che base.SetParametersAsync gestisca tutto
        return base.SetParametersAsync(parameters);
    }

    /// <summary>
    /// Sincronizza il wrapper interno con il nuovo valore selezionato.
    /// </summary>
    private void SyncWrapperValue(T newValue)
    {
        if (_valueWrapper is not null)
        {
            // Only instances without a caller-supplied ValueExpression have a wrapper to keep in
            // step.
            _valueWrapper.Value = newValue;
        }
    }

    /// <summary>
    /// Dropdown: conversione da stringa non implementata nel contesto corrente
    /// (la selezione avviene tramite oggetti selezionati, non da valore stringa).
    /// </summary>
    protected override bool TryParseValueFromString(string value, out T result, out string validationErrorMessage)
    {
        // Selection always works on item objects, so this reports success with a default result.
        result = default!;
        validationErrorMessage = string.Empty;

        return true;
    }

    /// <summary>
    /// This holds a value the synthesized ValueExpression can point at when the caller binds none.
    /// </summary>
    private class DropdownValueWrapper
    {
        public T Value { get; set; } = default!;
    }
}
