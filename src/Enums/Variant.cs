/*
 * Lists four visual variants, with Solid as the zero value.
 */
namespace RalvoVio.UI.Enums;

public enum Variant
{
    Solid,
    Outline,
    Ghost,
    Link
}
