using RalvoVio.UI.Builders;
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace RalvoVio.UI.Components.Form;

/// <summary>
/// A component that groups a label, form control, and helper text together for input fields.
/// Provides consistent spacing and typography for form elements.
/// </summary>
/// <example>
/// <code>
/// &lt;FormGroup For="username" Label="Username" HelperText="Choose a unique username"&gt;
///     &lt;input id="username" @bind-value="username" class="w-full" /&gt;
/// &lt;/FormGroup&gt;
/// 
/// &lt;FormGroup LabelContent="@((RenderFragment)(() => &lt;text&gt;Password &lt;span class="text-red-500"&gt;*&lt;/span&gt;&lt;/text&gt;))" HelperText="Must be at least 8 characters"&gt;
///     &lt;input id="password" type="password" @bind-value="password" class="w-full" /&gt;
/// &lt;/FormGroup&gt;
/// </code>
/// </example>
public class FormGroup : ComponentBase
{
    /// <summary>
    /// Gets or sets the content of the form group, typically an input element
    /// </summary>
    [Parameter]
    [EditorRequired]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Gets or sets the ID of the form control this label is for
    /// </summary>
    [Parameter]
    public string? For { get; set; }

    /// <summary>
    /// Gets or sets the text of the label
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
    /// Gets or sets whether the form control is required
    /// </summary>
    [Parameter]
    public bool Required { get; set; }

    /// <summary>
    /// Gets or sets the helper text displayed below the form control
    /// </summary>
    [Parameter]
    public string? HelperText { get; set; }

    /// <summary>
    /// Gets or sets the size of the label
    /// </summary>
    [Parameter]
    public Size LabelSize { get; set; } = Size.Sm;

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
    /// Gets or sets additional CSS classes for the content container.
    /// This allows external control over child content width and layout.
    /// </summary>
    [Parameter]
    public string? ContentContainerClass { get; set; }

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
    /// Gets or sets whether to reserve space for helper text even when not set.
    /// Prevents layout shifts when helper text is added/removed dynamically.
    /// </summary>
    [Parameter]
    public bool ReserveHelperSpace { get; set; }

    /// <summary>
    /// Gets or sets whether to reserve space for labels even when the component doesn't have a label.
    /// Prevents layout shifts when labels are added/removed or when FormGroups without labels
    /// are placed alongside FormGroups with labels. Set to false for button-only FormGroups
    /// that don't need inputs below them.
    /// </summary>
    [Parameter]
    public bool ReserveLabelSpace { get; set; } = true;

    /// <summary>
    /// Renders the container, then a label or a reserved placeholder, then the content, then helper
    /// text or a reserved placeholder. Sequence numbers are fixed literals and must stay unique.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", BuildContainerClass());

        // A label is rendered only for non-whitespace Label or any LabelContent. Otherwise an
        // empty spacer may take its place so this group lines up with labelled siblings.
        if (!string.IsNullOrWhiteSpace(Label) || LabelContent != null)
        {
            builder.OpenComponent<Label>(2);
            // For is passed through as a plain element id for the label's for attribute.
            builder.AddComponentParameter(3, "For", For);
            builder.AddComponentParameter(4, "Text", Label);
            builder.AddComponentParameter(5, "Required", Required);
            builder.AddComponentParameter(6, "FontWeight", LabelFontWeight);
            builder.AddComponentParameter(7, "TextTransform", LabelTextTransform);
            builder.AddComponentParameter(8, "Size", LabelSize);
            builder.AddComponentParameter(9, "Class", LabelClass);
            builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(labelBuilder =>
            {
                if (LabelContent != null)
                {
                    labelBuilder.AddContent(11, LabelContent);
                }
            }));
            builder.CloseComponent();
        }
        else if (ReserveLabelSpace)
        {
            // The empty spacer takes the label's line height for the current LabelSize. An
            // unlabelled group in a row then keeps its input level with labelled groups.
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", GetReservedLabelSpaceClass());
            builder.CloseElement();
        }

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", BuildContentContainerClass());
        builder.AddContent(16, ChildContent);
        builder.CloseElement();

        // Actual helper text always wins over the reserved spacer. The spacer appears only when
        // the text is blank and ReserveHelperSpace is set.
        if (!string.IsNullOrWhiteSpace(HelperText))
        {
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", BuildHelperTextClass());
            builder.AddContent(19, HelperText);
            builder.CloseElement();
        }
        else if (ReserveHelperSpace)
        {
            // The spacer has the same margin and height as one line of helper text, so showing or
            // hiding the text does not move anything below.
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", GetReservedHelperSpaceClass());
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Builds the CSS classes for the main container.
    /// Uses full width for flexible layout.
    /// </summary>
    private string BuildContainerClass()
    {
        var cssBuilder = new CssBuilder()
            .AddClass("w-full");  // Always full width for flexible layout

        cssBuilder.AddClass(Class);

        return cssBuilder.Build();
    }

    /// <summary>
    /// Builds the CSS classes for the content container.
    /// Controls the width of form controls and helper text.
    /// </summary>
    private string BuildContentContainerClass()
    {
        var cssBuilder = new CssBuilder();

        // Only add top margin if there's a label OR if we're reserving label space
        // This prevents adding margin when the component has no label and no reserved space
        if (!string.IsNullOrWhiteSpace(Label) || LabelContent != null || ReserveLabelSpace)
        {
            cssBuilder.AddClass("mt-1.5");
        }

        cssBuilder.AddClass(ContentContainerClass);
        return cssBuilder.Build();
    }

    /// <summary>
    /// Builds the CSS classes for the helper text.
    /// </summary>
    private string BuildHelperTextClass()
    {
        return new CssBuilder()
            .AddClass("mt-1.5 text-sm text-neutral-500 dark:text-neutral-400")
            .Build();
    }

    /// <summary>
    /// Gets the CSS classes needed to reserve space for a label that isn't set.
    /// Uses a simple height class approach that can be overridden by consuming components.
    /// </summary>
    private string GetReservedLabelSpaceClass()
    {
        // These heights mirror the line height of the text size classes in Label.BuildLabelClass,
        // for example Sm gives text-sm and 1.25rem (20px). Change them together. Unknown sizes
        // fall back to Sm, as Label does.
        var heightClass = LabelSize switch
        {
            Size.Xs => "h-[1rem]",      // 16px = text-xs line height
            Size.Sm => "h-[1.25rem]",   // 20px = text-sm line height
            Size.Md => "h-[1.5rem]",    // 24px = text-base line height
            Size.Lg => "h-[1.75rem]",   // 28px = text-lg line height
            _ => "h-[1.25rem]"          // Default to small height
        };

        return new CssBuilder()
            .AddClass("block")
            .AddClass(heightClass)
            .Build();
    }

    /// <summary>
    /// Gets the CSS classes needed to reserve space for helper text that isn't set.
    /// </summary>
    private string GetReservedHelperSpaceClass()
    {
        // 1.25rem is the text-sm line height used by the real helper text, and mt-1.5 matches its
        // top margin.
        return new CssBuilder()
            .AddClass("mt-1.5")            // Match the actual helper text margin
            .AddClass("h-[1.25rem]")       // Match the actual helper text line height
            .Build();
    }
}
