/*
 * Lists nine font weights ordered from Thin to Black, lightest first.
 */
namespace RalvoVio.UI.Enums;

public enum FontWeight
{
    Thin,
    ExtraLight,
    Light,
    Normal,
    Medium,
    SemiBold,
    Bold,
    ExtraBold,
    Black
}
