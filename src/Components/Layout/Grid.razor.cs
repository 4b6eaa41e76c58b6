/*
 * Renders one div styled as a CSS grid, with utility classes derived from the parameters, and
 * places ChildContent inside it. ComputedClass turns the enum parameters into class names through
 * lookup tables. BuildGridAttributes combines that class string with the id and the aria
 * attributes, then passes the result through MergeAttributes. BuildRenderTree emits the div with
 * those attributes and wires the base class's click, hover and focus handlers.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using RalvoVio.UI.Builders;
using RalvoVio.UI.Enums;

namespace RalvoVio.UI.Components.Layout;

/// <summary>
/// Flexible grid layout component with configurable columns and gaps.
/// </summary>
public class Grid : RalvoVio.UI.Components.Base.ComponentBase
{
#pragma warning disable BL0007 // Component parameter should be auto property
    /// <summary>
    /// Null adds no column class; otherwise the number is interpolated unchanged, so 3 yields
    /// "grid-cols-3".
    /// </summary>
    [Parameter]
    public int? ColumnCount { get; set; }

    [Parameter]
    public Items Items { get; set; } = Items.Stretch;

    [Parameter]
    public Size Gap { get; set; } = Size.Md;

    [Parameter]
    public Justify Justify { get; set; }

    /// <summary>
    /// Setting either RowGap or ColumnGap suppresses the uniform Gap class in ComputedClass.
    /// </summary>
    [Parameter]
    public Size? RowGap { get; set; }

    [Parameter]
    public Size? ColumnGap { get; set; }

    [Parameter]
    public bool FullWidth { get; set; }

    [Parameter]
    public bool FullHeight { get; set; }

    [Parameter]
    public bool Inline { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; } = default!;
#pragma warning restore BL0007

    private static readonly Dictionary<Items, string> ItemsClasses = new()
    {
        [Items.Start] = "items-start",
        [Items.Center] = "items-center",
        [Items.End] = "items-end",
        [Items.Stretch] = "items-stretch",
        [Items.Baseline] = "items-baseline"
    };

    /// <summary>
    /// Between, Around and Evenly map to justify-* names, while the other values map to
    /// justify-items-* names.
    /// </summary>
    private static readonly Dictionary<Justify, string> JustifyClasses = new()
    {
        [Justify.Start] = "justify-items-start",
        [Justify.Center] = "justify-items-center",
        [Justify.End] = "justify-items-end",
        [Justify.Between] = "justify-between",
        [Justify.Around] = "justify-around",
        [Justify.Evenly] = "justify-evenly"
    };

    private static readonly Dictionary<Size, string> GapClasses = new()
    {
        [Size.Xs] = "gap-1",
        [Size.Sm] = "gap-2",
        [Size.Md] = "gap-4",
        [Size.Lg] = "gap-6",
        [Size.Xl] = "gap-8"
    };

    protected string ComputedClass
    {
        get
        {
            // Inline picks exactly one of "grid" or "inline-grid". The Gap class applies only when
            // neither axis gap is set, so RowGap = Lg alone gives "gap-y-6" with no horizontal gap
            // class.
            var builder = new CssBuilder()
                .AddClass("grid", !Inline)
                .AddClass("inline-grid", Inline)
                .AddClass(ItemsClasses.GetValueOrDefault(Items))
                .AddClass(JustifyClasses.GetValueOrDefault(Justify))
                .AddClass(GapClasses.GetValueOrDefault(Gap), !RowGap.HasValue && !ColumnGap.HasValue)
                .AddClass("w-full", FullWidth)
                .AddClass("h-full", FullHeight);

            if (ColumnCount.HasValue)
            {
                builder.AddClass($"grid-cols-{ColumnCount.Value}");
            }

            if (RowGap.HasValue)
            {
                // This table is rebuilt on every read of ComputedClass, because the getter runs on
                // each render.
                var rowGapClasses = new Dictionary<Size, string>
                {
                    [Size.Xs] = "gap-y-1",
                    [Size.Sm] = "gap-y-2",
                    [Size.Md] = "gap-y-4",
                    [Size.Lg] = "gap-y-6",
                    [Size.Xl] = "gap-y-8"
                };
                builder.AddClass(rowGapClasses.GetValueOrDefault(RowGap.Value));
            }

            if (ColumnGap.HasValue)
            {
                var colGapClasses = new Dictionary<Size, string>
                {
                    [Size.Xs] = "gap-x-1",
                    [Size.Sm] = "gap-x-2",
                    [Size.Md] = "gap-x-4",
                    [Size.Lg] = "gap-x-6",
                    [Size.Xl] = "gap-x-8"
                };
                builder.AddClass(colGapClasses.GetValueOrDefault(ColumnGap.Value));
            }

            // The caller's Class is added after all computed classes.
            builder.AddClass(Class);
            return builder.Build();
        }
    }

    protected Dictionary<string, object> BuildGridAttributes()
    {
        // The class entry is written first, so a later entry with the key "class" would replace
        // it.
        var attrs = new Dictionary<string, object>{ ["class"] = ComputedClass };

        if (!string.IsNullOrWhiteSpace(Id))
        {
            // A null, empty or whitespace Id leaves the id attribute out entirely.
            attrs["id"] = Id!;
        }

        // Aria entries are copied in after id, so any entry sharing a key overwrites the earlier
        // value.
        foreach (var (key, value) in BuildAriaAttributes())
        {
            attrs[key] = value;
        }

        return MergeAttributes(attrs);
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Sequence numbers 0 to 7 are constants so Blazor's diffing can match frames between
        // renders.
        __builder.OpenElement(0, "div");
        __builder.AddMultipleAttributes(1, BuildGridAttributes());
        // Passing this as the receiver lets the component re-render after each handler completes.
        __builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClickAsync));
        __builder.AddAttribute(3, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseEnter));
        __builder.AddAttribute(4, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, OnMouseLeave));
        __builder.AddAttribute(5, "onfocus", EventCallback.Factory.Create<FocusEventArgs>(this, OnFocus));
        __builder.AddAttribute(6, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, OnBlur));
        // ChildContent goes in after all attributes, because Blazor requires attributes before any
        // content.
        __builder.AddContent(7, ChildContent);
        __builder.CloseElement();
    }
}
