/*
 * Requires a readable, writable DarkMode flag that may also be null.
 */
namespace RalvoVio.UI.Abstractions;

public interface IThemedComponent
{
    bool? DarkMode { get; set; }
}
