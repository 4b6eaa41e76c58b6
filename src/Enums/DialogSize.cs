/*
 * Lists six dialog sizes from Xs upward, with Xs as zero.
 */
namespace RalvoVio.UI.Enums;

public enum DialogSize
{
    Xs,
    Sm,
    Md,
    Lg,
    Xl,
    Full     // Full width
}
