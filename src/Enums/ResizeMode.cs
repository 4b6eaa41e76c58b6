/*
 * Lists four resize modes, with None as the zero value.
 */
namespace RalvoVio.UI.Enums;

public enum ResizeMode
{
    None,
    Vertical,
    Horizontal,
    Both
}
