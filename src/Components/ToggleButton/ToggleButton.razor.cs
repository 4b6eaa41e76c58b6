namespace RalvoVio.UI.Components.ToggleButton;

/// <summary>
/// Partial class del componente ToggleButton - rendering.
/// </summary>
public partial class ToggleButton
{
    /// <summary>
    /// Sequence numbers are fixed per element position; the label branch uses its own range (13 to
    /// 18) so diffing stays stable when the label appears or disappears.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", ComputedContainerClass);

        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "inline-flex items-center gap-3");

        // Toggle button element
        __builder.OpenElement(4, "button");
        __builder.AddMultipleAttributes(5, BuildToggleAttributes());
        // The click handler is attached even when disabled or display-only; HandleToggleAsync
        // performs the guard.
        __builder.AddAttribute(6, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, HandleToggleAsync));
        // Blocca la propagazione del click agli elementi contenitori
        Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder, 7, "onclick", true);
        __builder.AddAttribute(8, "onfocus", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, e => OnFocus.InvokeAsync(e)));
        __builder.AddAttribute(9, "onblur", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.FocusEventArgs>(this, e => OnBlur.InvokeAsync(e)));

        // Thumb element
        __builder.OpenElement(10, "span");
        __builder.AddAttribute(11, "class", ComputedThumbClass);
        __builder.AddAttribute(12, "aria-hidden", "true");

        __builder.CloseElement(); // span
        __builder.CloseElement(); // button

        // Label
        if (ShowLabel && (!string.IsNullOrWhiteSpace(Label) || LabelContent != null))
        {
            // The label is not linked by "for", so it toggles through its own onclick, which goes
            // through the same guard as the button.
            __builder.OpenElement(13, "label");
            __builder.AddAttribute(14, "class", ComputedLabelClass);
            __builder.AddAttribute(15, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, HandleToggleAsync));

            if (LabelContent != null)
            {
                __builder.AddContent(16, LabelContent);
            }
            else
            {
                __builder.AddContent(17, Label);

                if (Required)
                {
                    __builder.AddMarkupContent(18, "<span class=\"text-error-500 ml-0.5\">*</span>");
                }
            }

            __builder.CloseElement(); // label
        }

        __builder.CloseElement(); // div inline-flex
        __builder.CloseElement(); // div wrapper
    }
}
