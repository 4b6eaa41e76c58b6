using RalvoVio.UI.Abstractions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using RalvoVio.UI.Builders;
using System.Linq;

namespace RalvoVio.UI.Components.Base;

/// <summary>
/// Base class for all input components providing common functionality.
/// </summary>
/// <typeparam name="TValue">The type of the input value</typeparam>
public abstract class InputComponentBase<TValue> : InputBase<TValue>, IThemedComponent, IDisposable
{
    private string? _generatedId;
    /// <summary>
    /// Set once validation is requested or messages appear, and never reset, so the field keeps
    /// showing its state after the first submit.
    /// </summary>
    private bool _validationAttempted = false;
    /// <summary>
    /// Additional CSS classes to apply to the component.
    /// </summary>
    [Parameter]
    public string? Class { get; set; }

    /// <summary>
    /// Custom CSS classes to apply to the input element.
    /// </summary>
    [Parameter]
    public string? InputClass { get; set; }

    /// <summary>
    /// Inline CSS style applied to the input element.
    /// </summary>
    [Parameter]
    public string? Style { get; set; }

    /// <summary>
    /// Explicit dark mode override. If null, uses ThemeService.
    /// </summary>
    [Parameter]
    public bool? DarkMode { get; set; }

    /// <summary>
    /// Placeholder text displayed when the input is empty.
    /// </summary>
    [Parameter]
    public string? Placeholder { get; set; }

    /// <summary>
    /// Whether the input is disabled and cannot be interacted with.
    /// </summary>
    [Parameter]
    public bool Disabled { get; set; }

    /// <summary>
    /// Whether the input is read-only and cannot be modified by the user.
    /// </summary>
    [Parameter]
    public bool ReadOnly { get; set; }

    /// <summary>
    /// Sets where the input is required to be filled for form submission.
    /// </summary>
    [Parameter]
    public bool Required { get; set; }

    /// <summary>
    /// Specifies the unique identifier for the input element.
    /// </summary>
    [Parameter]
    public string? Id { get; set; }

    /// <summary>
    /// Specifies the name attribute for the input element for form submission.
    /// </summary>
    [Parameter]
    public string? Name { get; set; }

    /// <summary>
    /// Optional label for the input. If provided and no AriaLabel supplied, the label text is used for aria-label.
    /// </summary>
    [Parameter]
    public string? Label { get; set; }

    /// <summary>
    /// Gets the resolved id to apply to the rendered input element. Falls back to a generated id when none is provided.
    /// </summary>
    protected string InputId => !string.IsNullOrWhiteSpace(Id) ? Id : (_generatedId ??= $"tc-input-{Guid.NewGuid():N}");

    /// <summary>
    /// Default value for uncontrolled mode. Only used when two-way binding is not in effect.
    /// </summary>
    [Parameter]
    public TValue? DefaultValue { get; set; }

    /// <summary>
    /// Gets whether the component is running in uncontrolled mode (no two-way binding attached and a default value supplied).
    /// SetParametersAsync always supplies a ValueExpression, so this stays false once parameters are set and an
    /// unbound input keeps its value in Value.
    /// </summary>
    protected bool IsUncontrolled => ValueExpression == null && !ValueChanged.HasDelegate && DefaultValue != null;

    /// <summary>
    /// Internal value used when in uncontrolled mode.
    /// </summary>
    protected TValue? InternalValue { get; set; }

    /// <summary>
    /// Gets the current display value, respecting controlled/uncontrolled mode.
    /// </summary>
    protected TValue? CurrentValue => IsUncontrolled ? InternalValue : Value;

    /// <summary>
    /// Allows specifying a different width for the input wrapper.
    /// </summary>
    [Parameter]
    public string Width { get; set; } = "w-full";

    /// <summary>
    /// Whether to show the validation icon.
    /// </summary>
    [Parameter]
    public bool ShowValidationIcon { get; set; } = true;

    /// <summary>
    /// Gets whether the field currently has no validation messages for its bound expression.
    /// </summary>
    protected bool IsValid => EditContext?.GetValidationMessages(FieldIdentifier).Any() != true;

    /// <summary>
    /// Gets whether the field currently has validation errors for its bound expression.
    /// </summary>
    protected bool IsInvalid => !IsValid;

    /// <summary>
    /// Gets whether the field has been modified by the user.
    /// </summary>
    protected bool IsModified => EditContext?.IsModified(FieldIdentifier) == true;

    /// <summary>
    /// Gets whether validation has been attempted for this component.
    /// </summary>
    protected bool IsValidationAttempted => _validationAttempted;

    /// <summary>
    /// Gets the validation messages for this field.
    /// </summary>
    protected IEnumerable<string> ValidationMessages => EditContext?.GetValidationMessages(FieldIdentifier) ?? Enumerable.Empty<string>();

    /// <summary>
    /// Gets whether validation should be triggered for this field.
    /// </summary>
    protected bool ShowValidation => ValidationMessages.Any();

    /// <summary>
    /// Determines whether validation state should be shown (when modified, validation attempted, or has validation messages).
    /// </summary>
    protected bool ShouldShowValidationState => IsModified || IsValidationAttempted || ShowValidation;

    /// <summary>
    /// Gets the validation-based border classes for the input element.
    /// </summary>
    protected string GetValidationBorderClasses()
    {
        // Nothing is coloured until the user edits the field, a validation pass runs, or messages
        // exist, so untouched fields stay neutral.
        if (!ShouldShowValidationState)
            return string.Empty;

        // IsValid and IsInvalid are exact opposites, so one of these branches always returns and
        // the final empty return is not reached.
        if (IsInvalid)
            return "!border-error-500 focus:!ring-error-500 focus:!border-error-500";
        else if (IsValid)
            return "!border-success-500 focus:!ring-success-500 focus:!border-success-500";

        return string.Empty;
    }

    /// <summary>
    /// Gets the validation icon classes for positioning and styling validation icons.
    /// </summary>
    protected string GetValidationIconClasses(bool isValid)
    {
        return new CssBuilder()
            .AddClass("absolute right-3 top-1/2 -translate-y-1/2 flex items-center pointer-events-none")
            .AddClass(isValid ? "text-success-600" : "text-error-600")
            .Build();
    }

    /// <summary>
    /// Accessibility label for the input (overrides Label for aria-label when both provided).
    /// </summary>
    [Parameter]
    public string? AriaLabel { get; set; }

    /// <summary>
    /// Accessibility aria-describedby (e.g., help/hint element id).
    /// </summary>
    [Parameter]
    public string? AriaDescribedBy { get; set; }

    /// <summary>
    /// Event callback fired when the value changes.
    /// </summary>
    [Parameter]
    public EventCallback<TValue> OnChange { get; set; }

    /// <summary>
    /// Event callback fired when the input receives focus.
    /// </summary>
    [Parameter]
    public EventCallback<FocusEventArgs> OnFocus { get; set; }

    /// <summary>
    /// Event callback fired when the input loses focus.
    /// </summary>
    [Parameter]
    public EventCallback<FocusEventArgs> OnBlur { get; set; }

    /// <summary>
    /// Set once the first parameters have been applied.
    /// </summary>
    private bool _parametersApplied;

    /// <summary>
    /// Gives an input with no binding the ValueExpression the input base requires (it throws
    /// without one, with or without an EditContext) and, on the first set, shows DefaultValue when
    /// no binding is passed and Value is unset. The value then lives in Value and keeps what the
    /// user enters. Inputs that build their own ValueExpression pass an empty view here.
    /// </summary>
    public override Task SetParametersAsync(ParameterView parameters)
    {
        var bound = parameters.TryGetValue<Expression<Func<TValue>>>(nameof(ValueExpression), out _);
        parameters.SetParameterProperties(this);
        if (!_parametersApplied)
        {
            _parametersApplied = true;
            ValueExpression ??= () => Value;
            if (!bound && DefaultValue != null && EqualityComparer<TValue>.Default.Equals(Value, default))
                Value = DefaultValue;
        }
        return base.SetParametersAsync(ParameterView.Empty);
    }

    /// <summary>
    /// Override OnInitialized to subscribe to the form's validation events.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Subscribe to validation events if EditContext is available
        if (EditContext != null)
        {
            // Both handlers are removed again in Dispose; without that the form's EditContext
            // would keep calling into a disposed component.
            EditContext.OnValidationStateChanged += OnValidationStateChanged;
            EditContext.OnValidationRequested += OnValidationRequested;
        }
    }

    /// <summary>
    /// Handles validation state changes.
    /// </summary>
    private void OnValidationStateChanged(object? sender, ValidationStateChangedEventArgs e)
    {
        // Checks messages for the whole form, not just this field, so one invalid field marks
        // every subscribed input as attempted.
        if (EditContext?.GetValidationMessages().Any() == true)
        {
            _validationAttempted = true;
        }

        // Validation events may arrive outside the render context, so the refresh goes through
        // InvokeAsync.
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Handles validation requested events.
    /// </summary>
    private void OnValidationRequested(object? sender, ValidationRequestedEventArgs e)
    {
        // A submit counts as an attempt even when no messages result, which lets valid fields turn
        // green after submit.
        _validationAttempted = true;
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Dispose method to unsubscribe from validation events; the input base's own disposal runs
    /// first and calls it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (EditContext != null)
        {
            EditContext.OnValidationStateChanged -= OnValidationStateChanged;
            EditContext.OnValidationRequested -= OnValidationRequested;
        }
    }
    /// <summary>
    /// Handles the value change event.
    /// </summary>
    /// <param name="newValue">The new value</param>
    protected async Task HandleValueChangeAsync(TValue? newValue)
    {
        // Disabled or read-only inputs ignore changes, so neither the value nor OnChange is
        // updated.
        if (Disabled || ReadOnly)
            return;

        // Handle uncontrolled mode
        if (IsUncontrolled)
        {
            // Uncontrolled values stay local; in controlled mode setting the base CurrentValue
            // runs InputBase's parsing, notification and binding path.
            InternalValue = newValue;
        }
        else
        {
            // Update the bound value (controlled mode)
            base.CurrentValue = newValue;
        }

        // Trigger the change event
        await OnChange.InvokeAsync(newValue);
    }

    /// <summary>
    /// Builds the base CSS classes for the input container.
    /// </summary>
    /// <returns>CSS class string for the container</returns>
    protected virtual string BuildContainerClass()
    {
        return new CssBuilder("input-container")
            .AddClass("input-container-disabled", Disabled)
            .AddClass("input-container-readonly", ReadOnly)
            .AddClass("input-container-required", Required)
            .AddClass("input-container-valid", IsValid && IsModified)
            .AddClass("input-container-invalid", IsInvalid && IsModified)
            .AddClass(Class)
            .Build();
    }

    /// <summary>
    /// Builds the base CSS classes for the input element.
    /// </summary>
    /// <returns>CSS class string for the input</returns>
    protected virtual string BuildInputClass()
    {
        return new CssBuilder("input")
            .AddClass("input-disabled", Disabled)
            .AddClass("input-readonly", ReadOnly)
            .AddClass("input-valid", IsValid && IsModified)
            .AddClass("input-invalid", IsInvalid && IsModified)
            .AddClass(InputClass)
            .AddClass(CssClass)
            .Build();
    }
    /// <summary>
    /// Must be implemented by derived classes to parse string into TValue.
    /// </summary>
    protected override bool TryParseValueFromString(string? value, out TValue? result, out string? validationErrorMessage)
    {
        throw new NotImplementedException("TryParseValueFromString must be implemented by derived classes.");
    }
    /// <summary>
    /// The change task is discarded, so any exception from OnChange is not observed by the caller.
    /// </summary>
    protected void ClearInput()
    {
        _ = HandleValueChangeAsync(default);
    }
}
