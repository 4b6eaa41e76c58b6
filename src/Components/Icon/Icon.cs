using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using RalvoVio.UI.Enums;
using RalvoVio.UI.Builders;
using RalvoVio.UI.Helpers;
using RalvoVio.UI.Components.Base;

namespace RalvoVio.UI.Components.Icon;

/// <summary>
/// A component for displaying icons from the IconName enum.
/// Uses Tabler Icons font (ti ti-*) with support for semantic colors.
/// Icon names are converted to ti ti-* classes by IconHelper.
/// </summary>
public class Icon : RalvoVio.UI.Components.Base.ComponentBase
{
    /// <summary>Icon name from IconName enum</summary>
    [Parameter, EditorRequired]
    public IconName Name { get; set; }

    /// <summary>Semantic color variant</summary>
    [Parameter]
    public Color? Color { get; set; }

    /// <summary>Size of the icon (default: Md)</summary>
    [Parameter]
    public Size Size { get; set; } = Size.Md;

    /// <summary>Whether to spin the icon</summary>
    [Parameter]
    public bool Spin { get; set; } = false;

    /// <summary>Whether to pulse the icon</summary>
    [Parameter]
    public bool Pulse { get; set; } = false;

    /// <summary>Color classes mapping</summary>
    private static readonly Dictionary<Color, string> ColorClasses = new()
    {
        { RalvoVio.UI.Enums.Color.Default, "text-current" },
        { RalvoVio.UI.Enums.Color.Primary, "text-primary-600 dark:text-primary-400" },
        { RalvoVio.UI.Enums.Color.Secondary, "text-neutral-600 dark:text-neutral-400" },
        { RalvoVio.UI.Enums.Color.Success, "text-success-600 dark:text-success-400" },
        { RalvoVio.UI.Enums.Color.Warning, "text-warning-600 dark:text-warning-400" },
        { RalvoVio.UI.Enums.Color.Danger, "text-error-600 dark:text-error-400" },
        { RalvoVio.UI.Enums.Color.Info, "text-info-600 dark:text-info-400" }
    };

    /// <summary>
    /// Builds the HTML attributes for the icon element.
    /// </summary>
    protected Dictionary<string, object> BuildIconAttributes()
    {
        // Get icon class from IconName enum, sizing from Size enum, colors from Color enum
        var cssClass = new CssBuilder()
            .AddClass("icon")
            .AddClass("ti")
            .AddClass(IconHelper.GetIconClass(Name))
            .AddClass(IconHelper.GetSizeClass(Size))
            .AddClass("icon-spin", Spin)
            .AddClass("icon-pulse", Pulse)
            .AddClass(ColorClasses[Color.GetValueOrDefault()])
            .AddClass(Class)
            .Build();

        // The "role" of "img" marks the icon element as an image for assistive technology.
        var attributes = new Dictionary<string, object>
        {
            ["class"] = cssClass,
            ["role"] = "img"
        };

        if (!string.IsNullOrWhiteSpace(Id))
        {
            attributes["id"] = Id;
        }

        // MergeAttributes runs last, so whatever it adds is combined with the class, role and id
        // set here.
        return MergeAttributes(attributes);
    }

    /// <summary>
    /// Builds the render tree for the icon element.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The single "i" element uses fixed sequence numbers, and all of its attributes come from
        // BuildIconAttributes.
        __builder.OpenElement(0, "i");
        __builder.AddMultipleAttributes(1, BuildIconAttributes());
        __builder.CloseElement();
    }
}
