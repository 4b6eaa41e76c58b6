/*
 * Lists seven color options, with Default as the zero value.
 */
namespace RalvoVio.UI.Enums;

public enum Color
{
    Default,
    Primary,
    Secondary,
    Success,
    Warning,
    Danger,
    Info
}
