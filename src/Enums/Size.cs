/*
 * Five sizes; AccordionItem falls back to Md without a parent.
 */
namespace RalvoVio.UI.Enums;

public enum Size
{
    Xs,
    Sm,
    Md,
    Lg,
    Xl
}
