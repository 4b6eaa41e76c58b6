using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using FluentValidation;
using FluentValidation.Internal;
using FluentValidation.Results;

namespace RalvoVio.UI.Components.Form;

/// <summary>
/// Adapter per integrare FluentValidation con Blazor EditContext.
/// </summary>
/// <typeparam name="TModel">Type of the model to validate</typeparam>
public class FluentValidationAdapter<TModel> : ComponentBase, IDisposable
{
    /// <summary>
    /// EditContext cascaded from parent component
    /// </summary>
    [CascadingParameter]
    public EditContext? EditContext { get; set; }

    /// <summary>
    /// Service provider per ottenere il validator
    /// </summary>
    [Inject]
    private IServiceProvider Services { get; set; } = default!;

    /// <summary>
    /// Validator corrente
    /// </summary>
    private IValidator<TModel>? _validator;

    /// <summary>
    /// Message store per i messaggi di validazione
    /// </summary>
    private ValidationMessageStore? _messageStore;

    /// <summary>
    /// EditContext the message store and the handlers belong to
    /// </summary>
    private EditContext? _storeEditContext;

    /// <summary>
    /// Renders nothing; the component exists only to hook validation into the cascaded EditContext.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
    }

    protected override void OnParametersSet()
    {
        if (EditContext == null)
        {
            throw new InvalidOperationException(
                "FluentValidationAdapter deve essere usato dentro un EditForm (o un componente che fornisce un EditContext).");
        }

        // Ottieni il validator dal servizio
        if (EditContext.Model is TModel model)
        {
            if (_validator == null)
            {
                // May resolve to null when no validator is registered, and then both handlers
                // return without validating.
                _validator = Services.GetService(typeof(IValidator<TModel>)) as IValidator<TModel>;
            }

            // Inizializza il message store
            if (_storeEditContext != EditContext)
            {
                // One store per EditContext: when a new context is cascaded (e.g. a new model), the
                // old context loses this adapter's messages and handlers, and the new one gets a store.
                _messageStore?.Clear();
                if (_storeEditContext != null)
                {
                    _storeEditContext.OnValidationRequested -= OnValidationRequested;
                    _storeEditContext.OnFieldChanged -= OnFieldChanged;
                }
                _messageStore = new ValidationMessageStore(EditContext);
                _storeEditContext = EditContext;
            }

            // Registra i listener
            // Usa entrambi gli eventi per coprire diversi scenari
            EditContext.OnValidationRequested -= OnValidationRequested;
            // Removing first keeps one subscription per handler, since OnParametersSet runs on
            // every parent render.
            EditContext.OnFieldChanged -= OnFieldChanged;
            
            EditContext.OnValidationRequested += OnValidationRequested;
            EditContext.OnFieldChanged += OnFieldChanged;
        }
    }

    /// <summary>
    /// Handler for validation requested (full validation)
    /// </summary>
    private void OnValidationRequested(object? sender, ValidationRequestedEventArgs e)
    {
        // Without a validator, Validate() still returns true here, as no messages are added.
        if (_validator == null || EditContext == null || _messageStore == null)
        {
            return;
        }

        // Clear all previous messages
        _messageStore.Clear();

        // Validate the whole model
        var context = new ValidationContext<TModel>((TModel)EditContext.Model);
        // Validates the whole model; a rule that throws propagates out of EditContext.Validate.
        var result = _validator.Validate(context);

        // Apply messages to the store
        foreach (var error in result.Errors)
        {
            var fieldIdentifier = ToFieldIdentifier(EditContext, error.PropertyName);
            _messageStore.Add(fieldIdentifier, error.ErrorMessage);
        }

        // Notify that validation state has changed
        EditContext.NotifyValidationStateChanged();
    }

    /// <summary>
    /// Handler for field changed (partial validation)
    /// </summary>
    private void OnFieldChanged(object? sender, FieldChangedEventArgs e)
    {
        if (_validator == null || EditContext == null || _messageStore == null)
        {
            return;
        }

        // Validate only the changed field, selected by its full path from the root model
        // (e.g. "Address.Street" or "Items[0].Name"), the form FluentValidation gives rule paths in.
        var ownerPath = FindPath(EditContext.Model, e.FieldIdentifier.Model, string.Empty,
            new HashSet<object>(ReferenceEqualityComparer.Instance));
        var fieldPath = string.IsNullOrEmpty(ownerPath) ? e.FieldIdentifier.FieldName : $"{ownerPath}.{e.FieldIdentifier.FieldName}";
        var selector = new MemberNameValidatorSelector(new[] { fieldPath });
        var context = new ValidationContext<TModel>(
            (TModel)EditContext.Model,
            new PropertyChain(),
            selector);

        // Error property names are paths from the root model; a parent rule selected for the path
        // may also report other fields, so only errors for this exact path are kept.
        var result = _validator.Validate(context);

        // Clear previous messages for this field
        _messageStore.Clear(e.FieldIdentifier);

        // Apply new messages
        foreach (var error in result.Errors.Where(error => error.PropertyName == fieldPath))
        {
            _messageStore.Add(e.FieldIdentifier, error.ErrorMessage);
        }

        // Notify that validation state has changed
        EditContext.NotifyValidationStateChanged();
    }

    /// <summary>
    /// Finds the path from the root model to the object owning a field ("" for the root itself,
    /// "Address", "Items[0]"), walking properties and list items; null when it is not reachable.
    /// </summary>
    private static string? FindPath(object current, object target, string path, HashSet<object> visited)
    {
        if (ReferenceEquals(current, target))
        {
            return path;
        }

        if (current is string || current.GetType().IsValueType || !visited.Add(current))
        {
            return null;
        }

        if (current is System.Collections.IList list)
        {
            for (var i = 0; i < list.Count; i++)
            {
                if (list[i] is { } item && FindPath(item, target, $"{path}[{i}]", visited) is { } found)
                {
                    return found;
                }
            }
            return null;
        }

        foreach (var property in current.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
        {
            if (property.CanRead && property.GetIndexParameters().Length == 0
                && property.GetValue(current) is { } value
                && FindPath(value, target, path.Length == 0 ? property.Name : $"{path}.{property.Name}", visited) is { } found)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// Converts a property path (e.g. "Address.Street") to FieldIdentifier
    /// </summary>
    private static FieldIdentifier ToFieldIdentifier(EditContext editContext, string propertyPath)
    {
        // Walks each path segment except the last, so "A.B.C" ends on the object held in B with
        // final name "C".
        object? model = editContext.Model;

        // Split for nested properties
        var propertyNames = propertyPath.Split('.');
        
        // Navigate to the second-to-last object
        for (int i = 0; i < propertyNames.Length - 1; i++)
        {
            var propertyName = propertyNames[i];
            
            // Handle indexers (e.g. "Items[0]")
            var bracketIndex = propertyName.IndexOf('[');
            // A segment like "Items[2]" reads Items then takes element 2 from it as an IList.
            if (bracketIndex > -1)
            {
                var arrayPropertyName = propertyName.Substring(0, bracketIndex);
                
                // Get array/list
                var property = model!.GetType().GetProperty(arrayPropertyName);
                model = property!.GetValue(model);

                // Takes the text between the brackets: for "Items[12]" the bracket is at 5 and the
                // length 3 gives "12".
                var indexStr = propertyName.Substring(bracketIndex + 1, propertyName.Length - 1 - bracketIndex - 1);
                var index = int.Parse(indexStr);
                
                // Get item by index
                model = ((System.Collections.IList)model!)[index];
            }
            else
            {
                var property = model!.GetType().GetProperty(propertyName);
                model = property!.GetValue(model);
            }
        }

        // Final property name
        var finalPropertyName = propertyNames[^1];

        // FieldIdentifier compares models by reference, so this matches only if the walk reaches
        // the same instance the input is bound to.
        return new FieldIdentifier(model!, finalPropertyName);
    }

    /// <summary>
    /// Unsubscribes so the EditContext does not keep this adapter alive or call it after removal.
    /// </summary>
    public void Dispose()
    {
        if (EditContext != null)
        {
            EditContext.OnValidationRequested -= OnValidationRequested;
            EditContext.OnFieldChanged -= OnFieldChanged;
        }
    }
}
