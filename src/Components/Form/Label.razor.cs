using RalvoVio.UI.Builders;
using RalvoVio.UI.Constants;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace RalvoVio.UI.Components.Form;

/// <summary>
/// Represents a label component for form elements with consistent styling and size variations.
/// </summary>
/// <remarks>
/// The Label component provides a standardized way to display text labels for form elements like inputs,
/// selects, and checkboxes. It supports different sizes, required field indicators, and accessibility features.
/// The component renders as a semantic HTML label element with proper association to form controls.
/// </remarks>
/// <example>
/// Basic usage with text:
/// <code>
/// &lt;Label For="email" Text="Email Address" /&gt;
/// </code>
///
/// Required field example:
/// <code>
/// &lt;Label For="username" Text="Username" Required="true" /&gt;
/// </code>
///
/// Using child content for complex labels:
/// <code>
/// &lt;Label For="password"&gt;
///     Password &lt;span class="text-error-500"&gt;*&lt;/span&gt;
/// &lt;/Label&gt;
/// </code>
/// </example>
public class Label : ComponentBase
{
    /// <summary>
    /// Gets or sets the ID of the form control this label is associated with.
    /// </summary>
    /// <value>The ID string of the target form element.</value>
    /// <remarks>
    /// This parameter is crucial for accessibility as it creates the semantic connection
    /// between the label and its corresponding form control. Users can click the label
    /// to focus the associated input element.
    /// </remarks>
    [Parameter]
    public string? For { get; set; }

    /// <summary>
    /// Gets or sets the text content of the label.
    /// </summary>
    /// <value>The label text to display. Can be empty if using ChildContent instead.</value>
    /// <remarks>
    /// If both Text and ChildContent are provided, the Text is rendered before the ChildContent.
    /// For complex labels with multiple elements, use ChildContent with an empty Text parameter.
    /// </remarks>
    [Parameter]
    public string? Text { get; set; }

    /// <summary>
    /// Gets or sets the size variation of the label.
    /// </summary>
    /// <value>The size of the label. Defaults to <see cref="Size.Sm"/>.</value>
    /// <remarks>
    /// Different sizes provide appropriate text scaling for various form densities.
    /// Size.Sm (default) is suitable for most form layouts, while Size.Xs can be used for compact forms.
    /// </remarks>
    [Parameter]
    public Size Size { get; set; } = Size.Sm;

    /// <summary>
    /// Gets or sets whether to show a required field indicator.
    /// </summary>
    /// <value>True to show the required indicator (*), otherwise false.</value>
    /// <remarks>
    /// When enabled, displays an error-colored asterisk after the label text to indicate that
    /// the associated form field is required for submission.
    /// </remarks>
    [Parameter]
    public bool Required { get; set; }

    /// <summary>
    /// Gets or sets additional child content to be rendered within the label.
    /// </summary>
    /// <value>A RenderFragment containing additional label content.</value>
    /// <remarks>
    /// Use this for complex labels that include icons, formatted text, or other elements
    /// that cannot be represented by the Text parameter alone.
    /// </remarks>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Gets or sets additional CSS classes to apply to the label.
    /// </summary>
    /// <value>A space-separated string of CSS class names.</value>
    /// <remarks>
    /// These classes are appended to the component's base classes, allowing per-instance
    /// styling customization while maintaining the component's core styling.
    /// </remarks>
    [Parameter]
    public string? Class { get; set; }

    /// <summary>
    /// Gets or sets the font weight of the label text
    /// </summary>
    [Parameter]
    public FontWeight? FontWeight { get; set; }

    /// <summary>
    /// Gets or sets the text transform of the label text
    /// </summary>
    [Parameter]
    public TextTransform TextTransform { get; set; }

    /// <summary>
    /// Gets whether the label has meaningful content to display.
    /// </summary>
    private bool HasContent => !string.IsNullOrWhiteSpace(Text) || ChildContent != null || Required;

    /// <summary>
    /// Renders nothing when there is no text, child content or required marker. Required alone
    /// still renders a label that holds only the asterisk.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (HasContent)
        {
            builder.OpenElement(0, "label");
            // A null For leaves the label unattached to any control, since Blazor omits attributes
            // whose value is null.
            builder.AddAttribute(1, "for", For);
            builder.AddAttribute(2, "class", BuildLabelClass());

            // Content order is fixed: Text first, then ChildContent, then the required asterisk,
            // so the asterisk always comes last.
            if (!string.IsNullOrWhiteSpace(Text))
            {
                builder.AddContent(3, Text);
            }

            if (ChildContent != null)
            {
                builder.AddContent(4, ChildContent);
            }

            if (Required)
            {
                // The markup is a constant string, and no parameter value is inserted into it.
                builder.AddMarkupContent(5, "<span class=\"text-error-600 dark:text-error-400 ml-0.5\">*</span>");
            }

            builder.CloseElement();
        }
    }

    /// <summary>
    /// Builds the CSS classes for the label based on size and custom classes.
    /// </summary>
    private string BuildLabelClass()
    {
        // The base classes include neutral colours, and font-medium unless a FontWeight is set.
        // The size, weight, transform and caller classes are appended after them.
        var builder = new CssBuilder()
            .AddClass("block")
            .AddClass("font-medium", !FontWeight.HasValue)
            .AddClass("text-neutral-700 dark:text-neutral-300");

        // Add size-specific classes
        builder.AddClass(Size switch
        {
            Size.Xs => "text-xs",
            Size.Sm => "text-sm",
            Size.Md => "text-base",
            Size.Lg => "text-lg",
            _ => "text-sm"
        });

        // Apply custom font weight if specified
        if (FontWeight.HasValue)
        {
            // A weight with no entry in FontWeightClasses gives the default value of
            // GetValueOrDefault instead of throwing.
            builder.AddClass(InputStyling.FontWeightClasses.GetValueOrDefault(FontWeight.Value));
        }

        // Apply custom text transform if specified
        if (TextTransform != TextTransform.None)
        {
            // The None entry is never looked up because of the guard above. Any enum value not
            // listed maps to null.
            var transformClasses = new Dictionary<TextTransform, string>
            {
                { TextTransform.None, "" },
                { TextTransform.Uppercase, "uppercase" },
                { TextTransform.Lowercase, "lowercase" },
                { TextTransform.Capitalize, "capitalize" }
            };
            builder.AddClass(transformClasses.GetValueOrDefault(TextTransform));
        }

        // Caller classes go last, after every built-in class.
        builder.AddClass(Class);

        return builder.Build();
    }
}
