/*
 * Lists seven shadow depths from None to Xxl, None being zero.
 */
namespace RalvoVio.UI.Enums;

public enum Shadow
{
    None,
    Xs,
    Sm,
    Md,
    Lg,
    Xl,
    Xxl
}
