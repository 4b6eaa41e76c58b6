/*
 * Maps the shared style enums to CSS class strings, with one static lookup table per visual
 * aspect, so a component can turn a Rounded, Shadow, Size or Color setting into classes by
 * indexing. Each Color table puts a light class and its "dark:" variant in one string, so a single
 * lookup covers both themes.
 */
using RalvoVio.UI.Enums;

namespace RalvoVio.UI.Constants;

public static class CommonStyles
{
    /// <summary>
    /// Readonly fixes only the field reference, so entries can still be added or replaced at
    /// runtime and every user of the table sees the change. Indexing with a key not listed throws
    /// KeyNotFoundException, so a new enum member needs an entry in each table it is looked up in.
    /// </summary>
    public static readonly Dictionary<Rounded, string> RoundedClasses = new()
    {
        [Rounded.None] = "rounded-none",
        [Rounded.Sm] = "rounded-sm",
        [Rounded.Md] = "rounded-md",
        [Rounded.Lg] = "rounded-lg",
        [Rounded.Xl] = "rounded-xl",
        [Rounded.Full] = "rounded-full",
    };

    /// <summary>
    /// Two names are shifted by one step: Shadow.Xs yields "shadow-sm" and Shadow.Sm yields the
    /// plain "shadow" class. Md, Lg and Xl match their suffixes, and Xxl gives "shadow-2xl".
    /// </summary>
    public static readonly Dictionary<Shadow, string> ShadowClasses = new()
    {
        [Shadow.None] = "shadow-none",
        [Shadow.Xs] = "shadow-sm",
        [Shadow.Sm] = "shadow",
        [Shadow.Md] = "shadow-md",
        [Shadow.Lg] = "shadow-lg",
        [Shadow.Xl] = "shadow-xl",
        [Shadow.Xxl] = "shadow-2xl",
    };

    /// <summary>
    /// Only five Size keys are listed and none gives zero padding; for example, Size.Md gives "p-4"
    /// and Size.Lg jumps to "p-6".
    /// </summary>
    public static readonly Dictionary<Size, string> PaddingClasses = new()
    {
        [Size.Xs] = "p-2",
        [Size.Sm] = "p-3",
        [Size.Md] = "p-4",
        [Size.Lg] = "p-6",
        [Size.Xl] = "p-8",
    };

    /// <summary>
    /// Warning uses the 500 shade where the other non-default colors use 600. Most values repeat
    /// the same shade under "dark:", so only Default changes between themes.
    /// </summary>
    public static readonly Dictionary<Color, string> BackgroundColorClasses = new()
    {
        [Color.Default] = "bg-neutral-200 dark:bg-neutral-700",
        [Color.Primary] = "bg-primary-600 dark:bg-primary-600",
        [Color.Secondary] = "bg-neutral-600 dark:bg-neutral-600",
        [Color.Success] = "bg-success-600 dark:bg-success-600",
        [Color.Warning] = "bg-warning-500 dark:bg-warning-500",
        [Color.Danger] = "bg-error-600 dark:bg-error-600",
        [Color.Info] = "bg-info-600 dark:bg-info-600",
    };

    public static readonly Dictionary<Color, string> TextColorClasses = new()
    {
        [Color.Default] = "text-neutral-700 dark:text-neutral-300",
        [Color.Primary] = "text-primary-600 dark:text-primary-400",
        [Color.Secondary] = "text-neutral-600 dark:text-neutral-400",
        [Color.Success] = "text-success-600 dark:text-success-400",
        [Color.Warning] = "text-warning-600 dark:text-warning-400",
        [Color.Danger] = "text-error-600 dark:text-error-400",
        [Color.Info] = "text-info-600 dark:text-info-400",
    };

    public static readonly Dictionary<Color, string> BorderColorClasses = new()
    {
        [Color.Default] = "border-neutral-300 dark:border-neutral-600",
        [Color.Primary] = "border-primary-600 dark:border-primary-400",
        [Color.Secondary] = "border-neutral-600 dark:border-neutral-400",
        [Color.Success] = "border-success-600 dark:border-success-400",
        [Color.Warning] = "border-warning-600 dark:border-warning-400",
        [Color.Danger] = "border-error-600 dark:border-error-400",
        [Color.Info] = "border-info-600 dark:border-info-400",
    };

    /// <summary>
    /// Hover shades sit one step darker than BackgroundColorClasses for the same color, for example
    /// Primary 600 to 700 and Warning 500 to 600. Default instead moves from 200 to 300 in light
    /// mode and from 700 to 600 in dark mode.
    /// </summary>
    public static readonly Dictionary<Color, string> HoverBackgroundClasses = new()
    {
        [Color.Default] = "hover:bg-neutral-300 dark:hover:bg-neutral-600",
        [Color.Primary] = "hover:bg-primary-700 dark:hover:bg-primary-700",
        [Color.Secondary] = "hover:bg-neutral-700 dark:hover:bg-neutral-700",
        [Color.Success] = "hover:bg-success-700 dark:hover:bg-success-700",
        [Color.Warning] = "hover:bg-warning-600 dark:hover:bg-warning-600",
        [Color.Danger] = "hover:bg-error-700 dark:hover:bg-error-700",
        [Color.Info] = "hover:bg-info-700 dark:hover:bg-info-700",
    };

    /// <summary>
    /// Secondary uses the same neutral ring classes as Default, so the two colors look the same on
    /// focus.
    /// </summary>
    public static readonly Dictionary<Color, string> FocusRingClasses = new()
    {
        [Color.Default] = "focus:ring-neutral-500 dark:focus:ring-neutral-400",
        [Color.Primary] = "focus:ring-primary-500 dark:focus:ring-primary-400",
        [Color.Secondary] = "focus:ring-neutral-500 dark:focus:ring-neutral-400",
        [Color.Success] = "focus:ring-success-500 dark:focus:ring-success-400",
        [Color.Warning] = "focus:ring-warning-500 dark:focus:ring-warning-400",
        [Color.Danger] = "focus:ring-error-500 dark:focus:ring-error-400",
        [Color.Info] = "focus:ring-info-500 dark:focus:ring-info-400",
    };
}
