/*
 * Lists four tooltip positions, one per side, Top being zero.
 */
namespace RalvoVio.UI.Enums;

public enum TooltipPosition
{
    Top,
    Bottom,
    Left,
    Right
}
