namespace RalvoVio.UI.Enums;

/// <summary>
/// Main axis direction for a flex layout.
/// </summary>
public enum Orientation
{
    Horizontal,
    Vertical
}

/// <summary>
/// Gap steps from None up to XXL. Member order matches increasing size.
/// </summary>
public enum Spacing
{
    None,
    XXS, // Extra extra small
    XS,  // Extra small
    SM,  // Small
    MD,  // Medium
    LG,  // Large
    XL,  // Extra large
    XXL  // Extra extra large
}

/// <summary>
/// Main-axis distribution of flex children.
/// </summary>
public enum Justify
{
    Start,
    Center,
    End,
    Between,
    Around,
    Evenly
}

/// <summary>
/// Cross-axis alignment of flex children.
/// </summary>
public enum Items
{
    Start,
    Center,
    End,
    Stretch,
    Baseline
}

/// <summary>
/// Default is member zero, so it is the value of an unset field.
/// </summary>
public enum FlexItemMode
{
    Default,
    Grow,
    Shrink,
    None
}
