/*
 * Renders a modal dialog as a full-screen wrapper div that holds a content panel with optional
 * header, body and footer sections, all chosen from the Options parameter and styled by the class
 * properties of DialogBase. The wrapper carries the dialog attributes and sends clicks and key
 * presses to the base's backdrop and Escape handlers. The content panel stops click propagation,
 * so only clicks on the wrapper itself act as backdrop clicks. The close, cancel and confirm
 * buttons call the base's cancel and confirm handlers, and those end in the shared close sequence.
 */
using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace RalvoVio.UI.Components.Dialog;

public class Dialog : DialogBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddMultipleAttributes(1, BuildDialogAttributes());
        // This click handler sits on the full-screen wrapper, which serves as the backdrop.
        // Whether a click here closes the dialog depends on Options.CloseOnBackdropClick inside
        // HandleBackdropClick.
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleBackdropClick));
        builder.AddAttribute(3, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, HandleKeyDown));
        // tabindex -1 makes the element focusable so it can receive keydown for Escape; it is
        // focused on first render.
        builder.AddAttribute(4, "tabindex", "-1");
        builder.AddElementReferenceCapture(5, element => DialogElement = element);

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", DialogContentClass);
        // Stopping propagation here keeps clicks inside the panel, including clicks on its
        // buttons, from reaching the wrapper's handler, so they never count as backdrop clicks.
        builder.AddEventStopPropagationAttribute(8, "onclick", true);

        if (HasHeader)
        {
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", HeaderClass);

            // A custom Header replaces the default title, but the close button below is still
            // added beside it when ShowCloseButton is set.
            if (Options.Header != null)
            {
                builder.AddContent(11, Options.Header);
            }
            else if (!string.IsNullOrWhiteSpace(Options.Title))
            {
                builder.OpenElement(12, "h3");
                builder.AddAttribute(13, "class", "text-lg font-semibold text-neutral-900 dark:text-neutral-100");
                // This id matches the aria-labelledby that BuildDialogAttributes adds under the
                // same condition, so the wrapper is labelled by this heading.
                builder.AddAttribute(14, "id", TitleId);
                builder.AddContent(15, Options.Title);
                builder.CloseElement();
            }

            if (Options.ShowCloseButton)
            {
                builder.OpenElement(16, "button");
                builder.AddAttribute(17, "type", "button");
                builder.AddAttribute(18, "class", CloseButtonClass);
                builder.AddAttribute(19, "aria-label", "Close");
                // The close button takes the cancel path, so Options.OnCancel runs before the
                // dialog closes, just as it does for the Cancel button.
                builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancelAsync));
                builder.AddMarkupContent(21, "<svg class=\"w-5 h-5\" fill=\"currentColor\" viewBox=\"0 0 20 20\"><path fill-rule=\"evenodd\" d=\"M4.293 4.293a1 1 0 011.414 0L10 8.586l4.293-4.293a1 1 0 111.414 1.414L11.414 10l4.293 4.293a1 1 0 01-1.414 1.414L10 11.414l-4.293 4.293a1 1 0 01-1.414-1.414L8.586 10 4.293 5.707a1 1 0 010-1.414z\" clip-rule=\"evenodd\"></path></svg>");
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", BodyClass);

        // The body sources are tried in the order Content, Message, ComponentType, and only the
        // first one present renders. For example, with both Message and ComponentType set, only
        // the message paragraph appears.
        if (Options.Content != null)
        {
            builder.AddContent(24, Options.Content);
        }
        else if (!string.IsNullOrWhiteSpace(Options.Message))
        {
            builder.OpenElement(25, "p");
            builder.AddAttribute(26, "class", "text-neutral-700 dark:text-neutral-300");
            builder.AddContent(27, Options.Message);
            builder.CloseElement();
        }
        else if (Options.ComponentType != null)
        {
            // Missing ComponentParameters become an empty dictionary, so the dynamic component
            // always receives a non-null Parameters value.
            IDictionary<string, object> parameters = Options.ComponentParameters ?? new Dictionary<string, object>();

            builder.OpenComponent<DynamicComponent>(28);
            builder.AddComponentParameter(29, "Type", Options.ComponentType);
            builder.AddComponentParameter(30, "Parameters", parameters);
            builder.CloseComponent();
        }

        builder.CloseElement();

        if (HasFooter)
        {
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", FooterClass);

            // A custom Footer replaces the default buttons entirely, even when ConfirmText is set.
            if (Options.Footer != null)
            {
                builder.AddContent(33, Options.Footer);
            }
            else if (HasDefaultButtons)
            {
                if (Options.ShowCancelButton)
                {
                    // When shown, the cancel button comes before the confirm button and uses the
                    // outline variant, unlike the confirm button.
                    builder.OpenComponent<Button.Button>(34);
                    builder.AddComponentParameter(35, "Color", Options.CancelColor);
                    builder.AddComponentParameter(36, "Variant", Variant.Outline);
                    builder.AddComponentParameter(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleCancelAsync));
                    builder.AddAttribute(38, "ChildContent", (RenderFragment)(content => content.AddContent(37, Options.CancelText)));
                    builder.CloseComponent();
                }

                // The confirm button is always present in the default footer, because
                // HasDefaultButtons requires a non-blank ConfirmText.
                builder.OpenComponent<Button.Button>(39);
                builder.AddComponentParameter(40, "Color", Options.ConfirmColor);
                builder.AddComponentParameter(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleConfirmAsync));
                builder.AddAttribute(42, "ChildContent", (RenderFragment)(content => content.AddContent(42, Options.ConfirmText)));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
    }
}
