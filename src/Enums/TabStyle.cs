/*
 * Lists two tab styles, with Underline as the zero value.
 */
namespace RalvoVio.UI.Enums;

public enum TabStyle
{
    Underline,
    Pills
}
