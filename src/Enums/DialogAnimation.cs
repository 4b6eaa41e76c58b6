/*
 * Lists five dialog animations, with Fade as the zero value.
 */
namespace RalvoVio.UI.Enums;

public enum DialogAnimation
{
    Fade,
    Slide,
    Scale,
    SlideUp,
    SlideDown
}
