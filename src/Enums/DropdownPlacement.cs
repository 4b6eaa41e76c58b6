/*
 * Lists eight dropdown placements, a start and an end on each side.
 */
namespace RalvoVio.UI.Enums;

public enum DropdownPlacement
{
    BottomStart,
    BottomEnd,
    TopStart,
    TopEnd,
    LeftStart,
    LeftEnd,
    RightStart,
    RightEnd
}
