namespace RalvoVio.UI.Components.Dropdown;

/// <summary>
/// Non-public helper class for the dropdown-box geometry.
/// </summary>
internal class DropdownPosition
{
    /// <summary>
    /// All three values stay zero until a caller sets them.
    /// </summary>
    public double Top { get; set; }
    public double Left { get; set; }
    public double Width { get; set; }
}
