/*
 * Lists three dialog positions, with Center as the zero value.
 */
namespace RalvoVio.UI.Enums;

public enum DialogPosition
{
    Center,
    Top,
    Bottom
}
