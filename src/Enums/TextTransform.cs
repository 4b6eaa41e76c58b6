/*
 * Lists four text transforms, with None as the zero value.
 */
namespace RalvoVio.UI.Enums;

public enum TextTransform
{
    None,
    Uppercase,
    Lowercase,
    Capitalize
}
