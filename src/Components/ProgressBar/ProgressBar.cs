    using System.Collections.Generic;
    using RalvoVio.UI.Builders;
    using RalvoVio.UI.Components.Base;
    using RalvoVio.UI.Enums;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using System.Threading.Tasks;
    using System;
    using System.Globalization;

    namespace RalvoVio.UI.Components.ProgressBar
    {
        /// <summary>
        /// A progress bar component that displays completion status with customizable appearance, 
        /// supporting determinate and indeterminate modes, labels, gradients, and animations.
        /// </summary>
        public class ProgressBar : RalvoVio.UI.Components.Base.ComponentBase
        {
            /// <summary>Gets or sets the current progress value.</summary>
            [Parameter] public double Value { get; set; }

            /// <summary>Gets or sets the maximum value of the progress bar (defaults to 100).</summary>
            [Parameter] public double Max { get; set; } = 100;

            /// <summary>Gets or sets the minimum value of the progress bar (defaults to 0).</summary>
            [Parameter] public double Min { get; set; } = 0;

            /// <summary>Gets or sets the size of the progress bar (defaults to Md).</summary>
            [Parameter] public Size Size { get; set; } = Size.Md;

            /// <summary>Gets or sets the color of the progress fill (defaults to Primary).</summary>
            [Parameter] public Color Color { get; set; } = Color.Primary;

            /// <summary>Gets or sets the rounded corner style (defaults to Full).</summary>
            [Parameter] public Rounded Rounded { get; set; } = Rounded.Full;

            /// <summary>Gets or sets whether to show the percentage label.</summary>
            [Parameter] public bool ShowLabel { get; set; } = false;

            /// <summary>Gets or sets custom text content for the label (overrides percentage display if set).</summary>
            [Parameter] public string? Label { get; set; }

            /// <summary>Gets or sets custom HTML content for the label area (overrides both Label and percentage display).</summary>
            [Parameter] public RenderFragment? LabelContent { get; set; }

            /// <summary>Gets or sets the width of the progress bar (defaults to w-full).</summary>
            [Parameter] public string Width { get; set; } = "w-full";

            /// <summary>Gets or sets whether to show striped gradient pattern (defaults to false).</summary>
            [Parameter] public bool Striped { get; set; } = false;

            /// <summary>Gets or sets whether the progress bar is animated (defaults to false).</summary>
            [Parameter] public bool Animated { get; set; } = false;

            /// <summary>Gets or sets whether the progress bar is in indeterminate loading mode (defaults to false).</summary>
            [Parameter] public bool Indeterminate { get; set; } = false;

            /// <summary>
            /// Gets the calculated percentage based on Value, Min, and Max.
            /// Returns 0 if Max is not greater than Min, otherwise clamps between 0-100.
            /// </summary>
            protected double Percentage
            {
                get
                {
                    // This guards against division by zero or a negative range. For example, Min =
                    // Max = 50 gives 0 instead of NaN or Infinity.
                    if (Max <= Min) return 0;
                    // For example, Min 0, Max 200 and Value 50 give 25. A Value outside the range
                    // is clamped, so 250 gives 100 and -10 gives 0.
                    return Math.Clamp(((Value - Min) / (Max - Min)) * 100, 0, 100);
                }
            }

            /// <summary>Gets the percentage formatted as a rounded integer string with % symbol.</summary>
            protected string PercentageText => $"{Math.Round(Percentage)}%";

            private static readonly Dictionary<Size, string> SizeClasses = new()
            {
                [Size.Xs] = "h-1",
                [Size.Sm] = "h-2",
                [Size.Md] = "h-3",
                [Size.Lg] = "h-4",
                [Size.Xl] = "h-6"
            };

            private static readonly Dictionary<Color, string> ColorClasses = new()
            {
                [Color.Default] = "bg-neutral-600",
                [Color.Primary] = "bg-primary-600",
                [Color.Secondary] = "bg-neutral-600",
                [Color.Success] = "bg-success-600",
                [Color.Warning] = "bg-warning-500",
                [Color.Danger] = "bg-error-600",
                [Color.Info] = "bg-info-600"
            };

            private static readonly Dictionary<Rounded, string> RoundedClasses = new()
            {
                [Rounded.None] = "rounded-none",
                [Rounded.Sm] = "rounded-sm",
                [Rounded.Md] = "rounded-md",
                [Rounded.Lg] = "rounded-lg",
                [Rounded.Xl] = "rounded-xl",
                [Rounded.Full] = "rounded-full"
            };

            // Cached computed classes
            private string? _cachedTrackClass;
            private string? _cachedBarClass;
            private string? _cachedLabelClass;

            // Cache invalidation
            private Size _previousSize;
            private Color _previousColor;
            private Rounded _previousRounded;
            private bool _previousStriped;
            private bool _previousAnimated;
            private bool _previousIndeterminate;

            /// <summary>
            /// Gets the composed CSS class string for the container.
            /// </summary>
            protected string ComputedContainerClass
            {
                get
                {
                    // Rebuilt on every read, so a change to Width or Class alone is picked up.
                    var builder = new CssBuilder();

                    builder.AddClass(Width);
                    builder.AddClass(Class);

                    return builder.Build();
                }
            }

            /// <summary>
            /// Gets the composed CSS class string for the track (background).
            /// </summary>
            protected string ComputedTrackClass
            {
                get
                {
                    // The track depends only on Size, Rounded and Indeterminate. These checks
                    // repeat the snapshot compared in OnParametersSetAsync, which updates
                    // _previous* and clears the caches before rendering.
                    if (_cachedTrackClass != null &&
                        _previousSize == Size &&
                        _previousRounded == Rounded &&
                        _previousIndeterminate == Indeterminate)
                    {
                        return _cachedTrackClass;
                    }

                    _cachedTrackClass = new CssBuilder()
                        .AddClass("w-full overflow-hidden bg-neutral-200 dark:bg-neutral-700")
                        .AddClass("relative", Indeterminate)
                        .AddClass(SizeClasses.GetValueOrDefault(Size))
                        .AddClass(RoundedClasses.GetValueOrDefault(Rounded))
                        .Build();

                    return _cachedTrackClass;
                }
            }

            /// <summary>
            /// Gets the composed CSS class string for the bar (progress fill).
            /// </summary>
            protected string ComputedBarClass
            {
                get
                {
                    if (_cachedBarClass != null &&
                        _previousColor == Color &&
                        _previousRounded == Rounded &&
                        _previousIndeterminate == Indeterminate &&
                        _previousStriped == Striped &&
                        _previousAnimated == Animated)
                    {
                        return _cachedBarClass;
                    }

                    var builder = new CssBuilder()
                        .AddClass("h-full")
                        .AddClass(ColorClasses.GetValueOrDefault(Color))
                        .AddClass(RoundedClasses.GetValueOrDefault(Rounded));

                    if (Indeterminate)
                    {
                        // This absolute placement depends on the relative class that the track
                        // adds only when Indeterminate is set.
                        builder.AddClass("absolute left-0 will-change-transform animate-progress-indeterminate");
                    }
                    else
                    {
                        builder.AddClass("transition-all duration-150 will-change-[width]");
                    }

                    // Animated turns on the stripe gradient even if Striped is false, because
                    // moving stripes need a pattern to move.
                    if (Striped || Animated)
                    {
                        builder.AddClass("bg-gradient-to-r from-transparent via-white/20 to-transparent bg-[length:2rem_100%]");
                    }

                    // Stripe movement is skipped in indeterminate mode, where the bar already
                    // slides through animate-progress-indeterminate.
                    if (Animated && !Indeterminate)
                    {
                        builder.AddClass("animate-progress-stripes will-change-[background-position]");
                    }

                    _cachedBarClass = builder.Build();

                    return _cachedBarClass;
                }
            }

            /// <summary>
            /// Gets the composed CSS class string for the progress bar label area.
            /// </summary>
            protected string ComputedLabelClass
            {
                get
                {
                    if (_cachedLabelClass != null)
                    {
                        return _cachedLabelClass;
                    }

                    _cachedLabelClass = new CssBuilder()
                        .AddClass("flex items-center justify-between mb-1.5 text-sm font-medium text-neutral-700 dark:text-neutral-300")
                        .Build();

                    return _cachedLabelClass;
                }
            }

            /// <summary>
            /// Gets the computed CSS style for the bar.
            /// </summary>
            protected string ComputedBarStyle => Indeterminate ? "width: 40%" : $"width: {Percentage.ToString(CultureInfo.InvariantCulture)}%";

            /// <summary>
            /// Invalidates cached values when observable properties change.
            /// </summary>
            protected override Task OnParametersSetAsync()
            {
                // Invalidate caches when observable properties change
                if (_previousSize != Size ||
                    _previousColor != Color ||
                    _previousRounded != Rounded ||
                    _previousIndeterminate != Indeterminate ||
                    _previousStriped != Striped ||
                    _previousAnimated != Animated)
                {
                    _cachedTrackClass = null;
                    _cachedBarClass = null;
                    _cachedLabelClass = null;

                    _previousSize = Size;
                    _previousColor = Color;
                    _previousRounded = Rounded;
                    _previousIndeterminate = Indeterminate;
                    _previousStriped = Striped;
                    _previousAnimated = Animated;
                }

                return base.OnParametersSetAsync();
            }

            /// <summary>
            /// Builds the complete set of ARIA attributes for the progress bar element.
            /// </summary>
            protected Dictionary<string, object?> BuildProgressAttributes()
            {
                var attributes = new Dictionary<string, object?>
                {
                    ["role"] = "progressbar",
                    ["aria-valuenow"] = (Indeterminate ? 0 : Value).ToString(CultureInfo.InvariantCulture),
                    ["aria-valuemin"] = Min.ToString(CultureInfo.InvariantCulture),
                    ["aria-valuemax"] = Max.ToString(CultureInfo.InvariantCulture)
                };

                if (!string.IsNullOrWhiteSpace(Id))
                {
                    attributes["id"] = Id;
                }

                // An explicit AriaLabel beats the visible Label for the accessible name.
                // Whitespace-only values count as absent.
                if (!string.IsNullOrWhiteSpace(AriaLabel))
                {
                    attributes["aria-label"] = AriaLabel;
                }
                else if (!string.IsNullOrWhiteSpace(Label))
                {
                    attributes["aria-label"] = Label;
                }

                // Attributes from BuildAriaAttributes are applied after the ones above and
                // overwrite any key they share, such as role or aria-label.
                foreach (var (key, value) in BuildAriaAttributes())
                {
                    attributes[key] = value;
                }

                return MergeAttributes(attributes);
            }

            protected override void BuildRenderTree(RenderTreeBuilder __builder)
            {
                #region Template

                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", ComputedContainerClass);
                __builder.AddMultipleAttributes(2, BuildProgressAttributes());
                // This reduces to LabelContent != null || ShowLabel. A Label without ShowLabel
                // still reaches the aria-label but is not shown.
                if ((ShowLabel && !string.IsNullOrWhiteSpace(Label)) || (LabelContent != null || ShowLabel))
                {
                    __builder.OpenElement(3, "div");
                    __builder.AddAttribute(4, "class", ComputedLabelClass);
                    // LabelContent replaces everything else. Otherwise a Label is shown with the
                    // percentage beside it, unless the bar is indeterminate.
                    if (LabelContent != null)
                    {
                        __builder.AddContent(5, LabelContent);
                    }
                    else if (!string.IsNullOrWhiteSpace(Label))
                    {
                        __builder.OpenElement(6, "span");
                        __builder.AddContent(7, Label);
                        __builder.CloseElement();
                        if (!Indeterminate)
                        {
                            __builder.OpenElement(8, "span");
                            __builder.AddContent(9, PercentageText);
                            __builder.CloseElement();
                        }
                    }
                    else if (ShowLabel && !Indeterminate)
                    {
                        __builder.OpenElement(10, "span");
                        __builder.AddContent(11, PercentageText);
                        __builder.CloseElement();
                    }

                    __builder.CloseElement();
                }

                __builder.OpenElement(12, "div");
                __builder.AddAttribute(13, "class", ComputedTrackClass);
                __builder.OpenElement(14, "div");
                __builder.AddAttribute(15, "class", ComputedBarClass);
                __builder.AddAttribute(16, "style", ComputedBarStyle);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();

                #endregion
            }
        }
    }
