using RalvoVio.UI.Builders;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;

namespace RalvoVio.UI.Components.Form;

/// <summary>
/// A flexible form field container that can wrap any input control.
/// Provides label, validation, and helper text with flexible layout options.
/// Unlike FormGroup, FormField makes no assumptions about layout and works with
/// both full-width and width-constrained input controls.
/// </summary>
/// <typeparam name="TValue">The type of the form field value</typeparam>
/// <example>
/// <code>
/// &lt;FormField TValue="string" For="() => Model.Name" Label="Full Name" Required="true"&gt;
///     &lt;FluentInputText @bind-Value="Model.Name" class="w-full" /&gt;
/// &lt;/FormField&gt;
/// </code>
/// </example>
public class FormField<TValue> : ComponentBase
{
    /// <summary>
    /// Gets or sets the content to render within the form field
    /// </summary>
    [Parameter]
    [EditorRequired]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Gets or sets the validation expression for the form field
    /// </summary>
    [Parameter]
    public Expression<Func<TValue>>? For { get; set; }

    /// <summary>
    /// Gets or sets the ID of the input element. This is used by the label's for attribute.
    /// </summary>
    [Parameter]
    public string? InputId { get; set; }

    /// <summary>
    /// Gets or sets the label text
    /// </summary>
    [Parameter]
    public string? Label { get; set; }

    /// <summary>
    /// Gets or sets content to render in the label instead of using the Label parameter.
    /// Use this for complex label content with multiple components.
    /// </summary>
    [Parameter]
    public RenderFragment? LabelContent { get; set; }

    /// <summary>
    /// Gets or sets whether the form field is required
    /// </summary>
    [Parameter]
    public bool Required { get; set; }

    /// <summary>
    /// Gets or sets the helper text to display below the form field
    /// when validation messages are not shown
    /// </summary>
    [Parameter]
    public string? HelperText { get; set; }

    /// <summary>
    /// Gets or sets the visibility of the validation message
    /// </summary>
    [Parameter]
    public bool ShowValidation { get; set; } = true;

    /// <summary>
    /// Gets or sets additional CSS classes for the container
    /// </summary>
    [Parameter]
    public string? Class { get; set; }

    /// <summary>
    /// Gets or sets additional CSS classes for the label
    /// </summary>
    [Parameter]
    public string? LabelClass { get; set; }

    /// <summary>
    /// Gets or sets additional CSS classes for the input container.
    /// This allows external control over input width and layout.
    /// </summary>
    [Parameter]
    public string? InputContainerClass { get; set; }

    /// <summary>
    /// Gets or sets additional CSS classes for the validation message
    /// </summary>
    [Parameter]
    public string? ValidationMessageClass { get; set; }

    /// <summary>
    /// Gets or sets the size of the label
    /// </summary>
    [Parameter]
    public Size LabelSize { get; set; } = Size.Sm;

    /// <summary>
    /// Gets or sets the size of the validation messages
    /// </summary>
    [Parameter]
    public Size ValidationMessageSize { get; set; } = Size.Sm;

    /// <summary>
    /// Gets or sets the font weight of the label text
    /// </summary>
    [Parameter]
    public FontWeight? LabelFontWeight { get; set; }

    /// <summary>
    /// Gets or sets the text transform of the label text
    /// </summary>
    [Parameter]
    public TextTransform LabelTextTransform { get; set; }

    /// <summary>
    /// Gets or sets whether to show the validation error icon in validation messages
    /// </summary>
    [Parameter]
    public bool ShowValidationIcon { get; set; }

    /// <summary>
    /// Renders the container, an optional label, the input wrapper, the validation message and then
    /// the helper text, in that order. Sequence numbers are fixed literals so Blazor can diff
    /// renders reliably. Keep each one unique and never compute them.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", BuildContainerClass());

        // Same label test as in BuildInputContainerClass. Change both together, or the input keeps
        // or loses its top margin out of step with the label.
        if (!string.IsNullOrWhiteSpace(Label) || LabelContent != null)
        {
            builder.OpenComponent<Label>(2);
            // The label's for attribute comes from InputId, not from the For expression. Without
            // InputId the label is not tied to the input.
            builder.AddComponentParameter(3, "For", InputId);
            builder.AddComponentParameter(4, "Text", Label);
            builder.AddComponentParameter(5, "Required", Required);
            builder.AddComponentParameter(6, "FontWeight", LabelFontWeight);
            builder.AddComponentParameter(7, "TextTransform", LabelTextTransform);
            builder.AddComponentParameter(8, "Size", LabelSize);
            builder.AddComponentParameter(9, "Class", LabelClass);
            // A non-null fragment is always passed here, so Label's HasContent holds even when
            // Text is blank. The fragment writes LabelContent after any Text.
            builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(labelBuilder =>
            {
                if (LabelContent != null)
                {
                    labelBuilder.AddContent(11, LabelContent);
                }
            }));
            builder.CloseComponent();
        }

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", BuildInputContainerClass());
        builder.AddContent(14, ChildContent);
        builder.CloseElement();

        // Validation needs both ShowValidation and For. With ShowValidation true and no For,
        // neither the validation message nor the helper text is rendered.
        if (ShowValidation && For != null)
        {
            builder.OpenComponent<ValidationMessage<TValue>>(15);
            builder.AddComponentParameter(16, "For", For);
            builder.AddComponentParameter(17, "Size", ValidationMessageSize);
            builder.AddComponentParameter(18, "ShowIcon", ShowValidationIcon);
            builder.AddComponentParameter(19, "Class", ValidationMessageClass);
            builder.CloseComponent();
        }

        // Helper text is rendered only when validation is turned off. Since ShowValidation
        // defaults to true, HelperText stays hidden unless it is set to false.
        if (!string.IsNullOrWhiteSpace(HelperText) && !ShowValidation)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", BuildHelperTextClass());
            builder.AddContent(22, HelperText);
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private string BuildContainerClass()
    {
        var builder = new CssBuilder()
            .AddClass("w-full");

        // The caller's classes are appended after w-full, so they add to it rather than replace
        // it.
        builder.AddClass(Class);
        return builder.Build();
    }

    private string BuildInputContainerClass()
    {
        var builder = new CssBuilder();

        // Only add top margin if there's a label
        if (!string.IsNullOrWhiteSpace(Label) || LabelContent != null)
        {
            // Keeps the gap between label and input. Without a label the input starts flush with
            // the container.
            builder.AddClass("mt-1.5");
        }

        builder.AddClass(InputContainerClass);
        return builder.Build();
    }

    private string BuildHelperTextClass()
    {
        return new CssBuilder()
            .AddClass("mt-1.5 text-sm text-neutral-500 dark:text-neutral-400")
            .Build();
    }
}
