/*
 * Two form layouts, declared outside any namespace; Vertical is zero.
 */
using RalvoVio.UI.Constants;

public enum FormLayout
{
    Vertical,
    Horizontal
}
