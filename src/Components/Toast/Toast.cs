/*
 * Renders one toast card as a Blazor render tree: an outer element whose attributes come from
 * BuildToastAttributes and whose click, hover and focus events go to ToastBase handlers. Inside it
 * sits a row with an optional icon, the title and message, and an optional close button, with an
 * optional progress bar below that row. The classes, progress values, flags and handlers used here
 * are ToastBase members; this class only decides the markup structure and which parts appear.
 */
using RalvoVio.UI.Components.Base;
using RalvoVio.UI.Enums;
using RalvoVio.UI.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace RalvoVio.UI.Components.Toast;

public class Toast : ToastBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddMultipleAttributes(1, BuildToastAttributes());
        __builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClickAsync));
        // Hover and focus events are forwarded alongside the click, each to its own ToastBase
        // handler.
        __builder.AddAttribute(3, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseEnter));
        __builder.AddAttribute(4, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseLeave));
        __builder.AddAttribute(5, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, OnFocus));
        __builder.AddAttribute(6, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, OnBlur));

        __builder.OpenElement(7, "div");
        __builder.AddAttribute(8, "class", "flex items-start gap-3");

        // Icon
        if (ShowIcon)
        {
            __builder.OpenElement(9, "div");
            __builder.AddAttribute(10, "class", "flex-shrink-0 mt-0.5 " + IconClass);
            // Custom IconContent takes precedence over the built-in Icon component, which uses
            // IconName or, when that is null, the name from GetDefaultIconName.
            if (IconContent != null)
            {
                __builder.AddContent(11, IconContent);
            }
            else
            {
                __builder.OpenComponent<RalvoVio.UI.Components.Icon.Icon>(12);
                __builder.AddComponentParameter(13, "Name", IconName ?? GetDefaultIconName());
                // The icon size stays at Md whatever Size the toast itself has.
                __builder.AddComponentParameter(14, "Size", Size.Md);
                __builder.CloseComponent();
            }
            __builder.CloseElement();
        }

        // Title and message
        __builder.OpenElement(15, "div");
        __builder.AddAttribute(16, "class", "flex-1 min-w-0");
        // A null, empty or whitespace title drops the title block, but the message div is rendered
        // even when Message is empty.
        if (!string.IsNullOrWhiteSpace(Title))
        {
            __builder.OpenElement(17, "div");
            __builder.AddAttribute(18, "class", TitleClass);
            __builder.AddContent(19, Title);
            __builder.CloseElement();
        }
        __builder.OpenElement(20, "div");
        __builder.AddAttribute(21, "class", MessageClass);
        __builder.AddContent(22, Message);
        __builder.CloseElement();
        __builder.CloseElement();

        // Close button
        if (ShowCloseButton)
        {
            // The explicit type="button" stops the button from acting as a submit button inside an
            // enclosing form.
            __builder.OpenElement(23, "button");
            __builder.AddAttribute(24, "type", "button");
            __builder.AddAttribute(25, "class", CloseButtonClass);
            __builder.AddAttribute(26, "aria-label", "Close");
            // The close button has its own handler, HandleCloseAsync; since no propagation is
            // stopped, the click also bubbles to the outer element's onclick.
            __builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCloseAsync));
            // The cross icon is inserted as raw SVG markup rather than built element by element.
            __builder.AddMarkupContent(28, "<svg class=\"w-4 h-4\" fill=\"currentColor\" viewBox=\"0 0 20 20\"><path fill-rule=\"evenodd\" d=\"M4.293 4.293a1 1 0 011.414 0L10 8.586l4.293-4.293a1 1 0 111.414 1.414L11.414 10l4.293 4.293a1 1 0 01-1.414 1.414L10 11.414l-4.293 4.293a1 1 0 01-1.414-1.414L8.586 10 4.293 5.707a1 1 0 010-1.414z\" clip-rule=\"evenodd\"></path></svg>");
            __builder.CloseElement();
        }

        // Closes the flex row, so the progress bar below is laid out under the whole row instead
        // of beside it.
        __builder.CloseElement();

        // Progress bar
        if (ShowProgressBar && Duration > 0)
        {
            __builder.OpenElement(29, "div");
            // The track hides overflow, so the inner fill is clipped to the track's rounded shape.
            __builder.AddAttribute(30, "class", "mt-3 h-1 bg-black bg-opacity-10 rounded-full overflow-hidden");
            __builder.OpenElement(31, "div");
            __builder.AddAttribute(32, "class", "h-full " + ProgressBarColorClass + " transition-all ease-linear");
            // Each width step animates over one update interval, so the bar keeps up with the time
            // left.
            __builder.AddAttribute(33, "style", "width: " + ProgressPercentage + "%; transition-duration: " + ProgressUpdateInterval + "ms;");
            __builder.CloseElement();
            __builder.CloseElement();
        }

        // Closes the outer element opened at the top.
        __builder.CloseElement();
    }
}
