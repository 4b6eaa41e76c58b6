namespace RalvoVio.UI.Components.Loader;

/// <summary>
/// Visual style of the loading indicator. The numeric values follow declaration order.
/// </summary>
public enum LoaderType
{
    /// <summary>
    /// Spinning circular borders (classic loading spinner).
    /// </summary>
    Spinner,

    /// <summary>
    /// Bouncing dots animation.
    /// </summary>
    Dots,

    /// <summary>
    /// Pulsing circle effect.
    /// </summary>
    Pulse,

    /// <summary>
    /// Bouncing vertical bars.
    /// </summary>
    Bars,

    /// <summary>
    /// Concentric rotating rings.
    /// </summary>
    Ring
}
