/*
 * Two dialog outcomes; Ok is zero, so default values read as Ok.
 */
namespace RalvoVio.UI.Services;

public enum DialogResult
{
    Ok,
    Cancel
}
