/*
 * Static Tailwind class tables keyed by the library's enums, each mapping one enum value to a
 * space-separated class string. Input sizes pair text size, padding and a fixed height, so Size.Md
 * gives "text-base px-4 py-2 h-10"; the textarea table drops the height so rows can grow. Variant
 * tables differ by control. The text-input table adds focus border and ring colors and holds only
 * Solid, Outline and Ghost, so indexing it with Variant.Link throws KeyNotFoundException. Rounded
 * and shadow tables are forwarded from CommonStyles.
 */
using RalvoVio.UI.Enums;

namespace RalvoVio.UI.Constants;

/// <summary>
/// Costanti per gli stili degli input e componenti interattivi
/// Organizzate per categoria per facilitare la manutenzione
/// </summary>
public static class InputStyling
{
    // ============================================
    // BASE STRUCTURE CLASSES
    // ============================================

    public const string BaseFocusRingStructureClass = "focus:outline-none focus:ring-1 focus:ring-offset-0";

    // ============================================
    // SIZE CLASSES (input)
    // ============================================

    public static readonly Dictionary<Size, string> SizeClasses = new()
    {
        { Size.Xs, "text-xs px-2 py-1 h-7" },
        { Size.Sm, "text-sm px-3 py-1.5 h-8" },
        { Size.Md, "text-base px-4 py-2 h-10" },
        { Size.Lg, "text-lg px-5 py-2.5 h-12" },
        { Size.Xl, "text-xl px-6 py-3 h-14" }
    };

    // Textarea size classes (no height constraints)
    public static readonly Dictionary<Size, string> TextareaSizeClasses = new()
    {
        { Size.Xs, "text-xs px-2 py-1" },
        { Size.Sm, "text-sm px-3 py-1.5" },
        { Size.Md, "text-base px-4 py-2" },
        { Size.Lg, "text-lg px-5 py-2.5" },
        { Size.Xl, "text-xl px-6 py-3" }
    };

    // ============================================
    // VARIANT CLASSES - Input/Textarea
    // ============================================
    // Standard input/textarea variant classes aligned with design system

    public static readonly Dictionary<Variant, string> VariantClasses = new()
    {
        {
            Variant.Solid, "bg-white border border-neutral-200 text-neutral-900 placeholder:text-neutral-400 " +
                "dark:bg-neutral-900 dark:border-neutral-700 dark:text-neutral-100 dark:placeholder:text-neutral-500"
        },
        {
            Variant.Outline, "bg-transparent border border-neutral-300 text-neutral-900 placeholder:text-neutral-400 " +
                "dark:border-neutral-600 dark:text-neutral-100 dark:placeholder:text-neutral-500"
        },
        {
            Variant.Ghost, "bg-transparent border-0 text-neutral-900 placeholder:text-neutral-400 " +
                "hover:bg-neutral-50 dark:text-neutral-100 dark:placeholder:text-neutral-500 dark:hover:bg-neutral-800"
        },
        {
            Variant.Link, "bg-transparent border-0 text-primary-600 underline placeholder:text-primary-300 " +
                "dark:text-primary-400 dark:placeholder:text-primary-300"
        }
    };

    // ============================================
    // VARIANT CLASSES - TEXT INPUTS (Input, TimePicker, DatePicker)
    // ============================================
    // Specific classes for text-type inputs that include focus states

    public static readonly Dictionary<Variant, string> TextInputVariantClasses = new()
    {
        {
            Variant.Solid, "bg-white border border-neutral-200 text-neutral-900 placeholder:text-neutral-400 " +
                "focus:border-primary-500 focus:ring-1 focus:ring-primary-500 " +
                "dark:bg-neutral-900 dark:border-neutral-700 dark:text-neutral-100 dark:placeholder:text-neutral-500 dark:focus:border-primary-400 dark:focus:ring-primary-400"
        },
        {
            Variant.Outline, "bg-transparent border border-neutral-300 text-neutral-900 placeholder:text-neutral-400 " +
                "focus:border-primary-500 focus:ring-1 focus:ring-primary-500 " +
                "dark:bg-neutral-900 dark:border-neutral-600 dark:text-neutral-100 dark:placeholder:text-neutral-500 dark:focus:border-primary-400 dark:focus:ring-primary-400"
        },
        {
            Variant.Ghost, "bg-transparent border border-transparent text-neutral-900 placeholder:text-neutral-400 " +
                "hover:bg-neutral-50 hover:border-neutral-200 focus:border-primary-500 focus:ring-1 focus:ring-primary-500 " +
                "dark:bg-neutral-900 dark:hover:bg-neutral-800 dark:hover:border-neutral-700 dark:text-neutral-100 dark:placeholder:text-neutral-500 dark:focus:border-primary-400"
        }
    };

    // ============================================
    // VARIANT CLASSES - Button/Dropdown/Select
    // ============================================
    // Button-style variant classes for Button, Dropdown, Select

    /// <summary>
    /// Button-style variant classes for Button, Dropdown, Select and other interactive controls
    /// </summary>
    public static readonly Dictionary<Variant, string> DropdownVariantClasses = new()
    {
        {
            Variant.Solid, "bg-white border border-neutral-200 text-neutral-900 " +
                "hover:bg-neutral-50 hover:border-neutral-300 " +
                "dark:bg-neutral-900 dark:border-neutral-700 dark:text-neutral-100 " +
                "dark:hover:bg-neutral-800 dark:hover:border-neutral-600"
        },
        {
            Variant.Outline, "bg-transparent border border-neutral-300 text-neutral-900 " +
                "hover:bg-neutral-50 hover:border-neutral-400 " +
                "dark:border-neutral-700 dark:text-neutral-100 dark:hover:bg-neutral-800 dark:hover:border-neutral-600"
        },
        {
            Variant.Ghost, "bg-transparent border-0 text-neutral-700 " +
                "hover:bg-neutral-100 " +
                "dark:text-neutral-300 dark:hover:bg-neutral-800"
        },
        {
            Variant.Link, "bg-transparent border-0 text-primary-600 " +
                "hover:text-primary-700 underline " +
                "dark:text-primary-400 dark:hover:text-primary-300"
        }
    };

    // ============================================
    // SPACING CLASSES
    // ============================================

    public static readonly Dictionary<Spacing, string> PaddingXClasses = new()
    {
        { Spacing.None, "px-0" },
        { Spacing.XXS, "px-0.5" },
        { Spacing.XS, "px-1" },
        { Spacing.SM, "px-2" },
        { Spacing.MD, "px-4" },
        { Spacing.LG, "px-6" },
        { Spacing.XL, "px-8" },
        { Spacing.XXL, "px-10" }
    };

    /// <summary>
    /// Uses the same Spacing scale as the horizontal table with the px prefix swapped for py, so
    /// passing one Spacing value to both gives even padding. For example, Spacing.SM yields "px-2"
    /// and "py-2", which Tailwind's default 0.25rem step makes 0.5rem per side, and None gives zero
    /// padding. The readonly field only fixes the dictionary reference, so any change to its
    /// entries is seen by every reader of the shared table.
    /// </summary>
    public static readonly Dictionary<Spacing, string> PaddingYClasses = new()
    {
        { Spacing.None, "py-0" },
        { Spacing.XXS, "py-0.5" },
        { Spacing.XS, "py-1" },
        { Spacing.SM, "py-2" },
        { Spacing.MD, "py-4" },
        { Spacing.LG, "py-6" },
        { Spacing.XL, "py-8" },
        { Spacing.XXL, "py-10" }
    };

    // ============================================
    // ROUNDED CLASSES - From CommonStyles
    // ============================================

    /// <summary>
    /// Classi di border radius unificate per tutto il progetto
    /// </summary>
    public static Dictionary<Rounded, string> RoundedClasses => CommonStyles.RoundedClasses;

    // ============================================
    // SHADOW CLASSES - From CommonStyles
    // ============================================

    /// <summary>
    /// Classi di ombra unificate per tutto il progetto
    /// </summary>
    public static Dictionary<Shadow, string> ShadowClasses => CommonStyles.ShadowClasses;

    // ============================================
    // FONT WEIGHT CLASSES
    // ============================================

    public static readonly Dictionary<FontWeight, string> FontWeightClasses = new()
    {
        { FontWeight.Thin, "font-thin" },
        { FontWeight.ExtraLight, "font-extralight" },
        { FontWeight.Light, "font-light" },
        { FontWeight.Normal, "font-normal" },
        { FontWeight.Medium, "font-medium" },
        { FontWeight.SemiBold, "font-semibold" },
        { FontWeight.Bold, "font-bold" },
        { FontWeight.ExtraBold, "font-extrabold" },
        { FontWeight.Black, "font-black" }
    };
}
