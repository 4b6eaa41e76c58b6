/*
 * Six rounding steps; AccordionItem maps Full to rounded-2xl, not a pill.
 */
namespace RalvoVio.UI.Enums;

public enum Rounded
{
    None,
    Sm,
    Md,
    Lg,
    Xl,
    Full
}
