/*
 * Six toast positions: left, center and right, at top and bottom.
 */
namespace RalvoVio.UI.Enums;

public enum ToastPosition
{
    TopLeft,
    TopCenter,
    TopRight,
    BottomLeft,
    BottomCenter,
    BottomRight
}
