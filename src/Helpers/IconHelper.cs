/*
 * Turns IconName and Size values into the class string for an icon-font element, falling back to a
 * help icon and a medium size when a value has no entry. IconClassMap and SizeClassMap are static
 * tables built once at type initialization and only read afterwards. GetIconClass and GetSizeClass
 * look up single values, and BuildIconClasses joins their results after the fixed "icon" and "ti"
 * base classes, then appends the caller's classes. IconExists reports whether a name is truly
 * mapped, since the fallback hides gaps. GetIconsByCategory returns a hand-kept grouping of names
 * for listing icons.
 */
using RalvoVio.UI.Enums;

namespace RalvoVio.UI.Helpers;

public static class IconHelper
{
    /// <summary>
    /// Keys are unique but values need not be: DotsVertical and MoreVertical both give
    /// "ti-dots-vertical", Dots and MoreHorizontal give "ti-dots", and CheckCircle and CircleCheck
    /// give "ti-circle-check". Some classes differ from the enum name, such as Save giving
    /// "ti-device-floppy" and Rows giving "ti-layout-rows". The initializer calls Add, so a
    /// repeated key throws while static fields are set up, and every later use of the class then
    /// fails with TypeInitializationException. The group comments here are only for reading,
    /// because GetIconsByCategory keeps its own lists.
    /// </summary>
    private static readonly Dictionary<IconName, string> IconClassMap = new()
    {
        // Navigation
        { IconName.Home, "ti-home" },
        { IconName.Menu, "ti-menu" },
        { IconName.Menu2, "ti-menu-2" },
        { IconName.ArrowLeft, "ti-arrow-left" },
        { IconName.ArrowRight, "ti-arrow-right" },
        { IconName.ArrowUp, "ti-arrow-up" },
        { IconName.ArrowDown, "ti-arrow-down" },
        { IconName.ChevronLeft, "ti-chevron-left" },
        { IconName.ChevronRight, "ti-chevron-right" },
        { IconName.ChevronUp, "ti-chevron-up" },
        { IconName.ChevronDown, "ti-chevron-down" },
        { IconName.ChevronsLeft, "ti-chevrons-left" },
        { IconName.ChevronsRight, "ti-chevrons-right" },
        { IconName.ChevronsUp, "ti-chevrons-up" },
        { IconName.ChevronsDown, "ti-chevrons-down" },

        // Actions
        { IconName.X, "ti-x" },
        { IconName.Plus, "ti-plus" },
        { IconName.Minus, "ti-minus" },
        { IconName.Check, "ti-check" },
        { IconName.Edit, "ti-edit" },
        { IconName.Trash, "ti-trash" },
        { IconName.Save, "ti-device-floppy" },
        { IconName.Download, "ti-download" },
        { IconName.Upload, "ti-upload" },
        { IconName.Copy, "ti-copy" },
        { IconName.Clipboard, "ti-clipboard" },
        { IconName.Refresh, "ti-refresh" },
        { IconName.RotateClockwise, "ti-rotate-clockwise" },
        { IconName.ExternalLink, "ti-external-link" },

        // UI
        { IconName.Search, "ti-search" },
        { IconName.Settings, "ti-settings" },
        { IconName.User, "ti-user" },
        { IconName.Users, "ti-users" },
        { IconName.UserCircle, "ti-user-circle" },
        { IconName.DotsVertical, "ti-dots-vertical" },
        { IconName.Dots, "ti-dots" },
        { IconName.MoreVertical, "ti-dots-vertical" },
        { IconName.MoreHorizontal, "ti-dots" },
        { IconName.GripVertical, "ti-grip-vertical" },
        { IconName.GripHorizontal, "ti-grip-horizontal" },

        // Visibility
        { IconName.Eye, "ti-eye" },
        { IconName.EyeOff, "ti-eye-off" },
        { IconName.Lock, "ti-lock" },
        { IconName.LockOpen, "ti-lock-open" },
        { IconName.Key, "ti-key" },

        // Files
        { IconName.File, "ti-file" },
        { IconName.FileText, "ti-file-text" },
        { IconName.Files, "ti-files" },
        { IconName.Folder, "ti-folder" },
        { IconName.FolderOpen, "ti-folder-open" },
        { IconName.Photo, "ti-photo" },
        { IconName.FileUpload, "ti-file-upload" },
        { IconName.FileDownload, "ti-file-download" },

        // Communication
        { IconName.Mail, "ti-mail" },
        { IconName.Message, "ti-message" },
        { IconName.MessageCircle, "ti-message-circle" },
        { IconName.Phone, "ti-phone" },
        { IconName.Bell, "ti-bell" },
        { IconName.BellOff, "ti-bell-off" },
        { IconName.Send, "ti-send" },

        // DateTime
        { IconName.Calendar, "ti-calendar" },
        { IconName.Clock, "ti-clock" },
        { IconName.CalendarEvent, "ti-calendar-event" },
        { IconName.Hourglass, "ti-hourglass" },

        // Status
        { IconName.InfoCircle, "ti-info-circle" },
        { IconName.AlertCircle, "ti-alert-circle" },
        { IconName.AlertTriangle, "ti-alert-triangle" },
        { IconName.CheckCircle, "ti-circle-check" },
        { IconName.XCircle, "ti-circle-x" },
        { IconName.HelpCircle, "ti-help-circle" },
        { IconName.ExclamationCircle, "ti-exclamation-circle" },

        // Social
        { IconName.Heart, "ti-heart" },
        { IconName.HeartFilled, "ti-heart-filled" },
        { IconName.Star, "ti-star" },
        { IconName.StarFilled, "ti-star-filled" },
        { IconName.ThumbUp, "ti-thumb-up" },
        { IconName.ThumbDown, "ti-thumb-down" },

        // Commerce
        { IconName.ShoppingCart, "ti-shopping-cart" },
        { IconName.CreditCard, "ti-credit-card" },
        { IconName.CurrencyDollar, "ti-currency-dollar" },
        { IconName.Wallet, "ti-wallet" },
        { IconName.Receipt, "ti-receipt" },

        // Charts
        { IconName.ChartBar, "ti-chart-bar" },
        { IconName.ChartLine, "ti-chart-line" },
        { IconName.ChartPie, "ti-chart-pie" },
        { IconName.TrendingUp, "ti-trending-up" },
        { IconName.TrendingDown, "ti-trending-down" },

        // Tools
        { IconName.Filter, "ti-filter" },
        { IconName.SortAscending, "ti-sort-ascending" },
        { IconName.SortDescending, "ti-sort-descending" },
        { IconName.Adjustments, "ti-adjustments" },
        { IconName.Share, "ti-share" },
        { IconName.Link, "ti-link" },
        { IconName.Unlink, "ti-unlink" },

        // Media
        { IconName.PlayerPlay, "ti-player-play" },
        { IconName.PlayerPause, "ti-player-pause" },
        { IconName.PlayerStop, "ti-player-stop" },
        { IconName.Volume, "ti-volume" },
        { IconName.VolumeOff, "ti-volume-off" },

        // Progress
        { IconName.Loader, "ti-loader" },
        { IconName.Loader2, "ti-loader-2" },
        { IconName.CircleCheck, "ti-circle-check" },
        { IconName.Progress, "ti-progress" },

        // Layout
        { IconName.Layout, "ti-layout" },
        { IconName.LayoutGrid, "ti-layout-grid" },
        { IconName.LayoutList, "ti-layout-list" },
        { IconName.Columns, "ti-columns" },
        { IconName.Rows, "ti-layout-rows" },

        // Power
        { IconName.Power, "ti-power" },
        { IconName.Logout, "ti-logout" },
        { IconName.Login, "ti-login" },
        { IconName.SwitchHorizontal, "ti-switch-horizontal" },
        { IconName.SwitchVertical, "ti-switch-vertical" },

        // Devices
        { IconName.DeviceDesktop, "ti-device-desktop" },
        { IconName.DeviceMobile, "ti-device-mobile" },
        { IconName.DeviceTablet, "ti-device-tablet" },
        { IconName.Printer, "ti-printer" },

        // Weather
        { IconName.Sun, "ti-sun" },
        { IconName.Moon, "ti-moon" },
        { IconName.Cloud, "ti-cloud" },

        // Misc
        { IconName.Code, "ti-code" },
        { IconName.Terminal, "ti-terminal" },
        { IconName.Briefcase, "ti-briefcase" },
        { IconName.Book, "ti-book" },
        { IconName.Bookmark, "ti-bookmark" },
        { IconName.Flag, "ti-flag" },
        { IconName.Tag, "ti-tag" },
        { IconName.MapPin, "ti-map-pin" },
        { IconName.Compass, "ti-compass" },
        { IconName.World, "ti-world" },
        { IconName.Shield, "ti-shield" },
        { IconName.Award, "ti-award" },
        { IconName.Puzzle, "ti-puzzle" },
        { IconName.Palette, "ti-palette" },
        { IconName.Paint, "ti-paint" }
    };

    /// <summary>
    /// Returns the mapped class, or "ti-help-circle" for any value without an entry, including
    /// integers cast to IconName outside the enum. That is the same class IconName.HelpCircle maps
    /// to, so callers that must tell the two apart use IconExists.
    /// </summary>
    public static string GetIconClass(IconName iconName)
    {
        return IconClassMap.TryGetValue(iconName, out var iconClass) ? iconClass : "ti-help-circle";
    }

    /// <summary>
    /// Declared after IconClassMap but still filled before any method runs, because all static
    /// field initializers complete during type initialization.
    /// </summary>
    private static readonly Dictionary<Size, string> SizeClassMap = new()
    {
        { Size.Xs, "icon-xs" },
        { Size.Sm, "icon-sm" },
        { Size.Md, "icon-md" },
        { Size.Lg, "icon-lg" },
        { Size.Xl, "icon-xl" }
    };

    /// <summary>
    /// Size.Md is also the default in BuildIconClasses. "icon-md" is returned for any Size value
    /// outside the five keys, so an unmapped size renders at medium.
    /// </summary>
    public static string GetSizeClass(Size size)
    {
        return SizeClassMap.TryGetValue(size, out var sizeClass) ? sizeClass : "icon-md";
    }

    /// <summary>
    /// Example: BuildIconClasses(IconName.Save, Size.Lg, "  mr-2 text-red ") gives "icon ti
    /// ti-device-floppy icon-lg mr-2 text-red". With null, empty or whitespace-only extras, the
    /// result ends at the size class with no trailing space.
    /// </summary>
    public static string BuildIconClasses(IconName iconName, Size size = Size.Md, string? additionalClasses = null)
    {
        // The base "icon" and "ti" classes always come first, then the glyph and size classes.
        // Both are resolved through the fallbacks above, so none of these four entries is empty.
        var classes = new List<string> { "icon", "ti", GetIconClass(iconName), GetSizeClass(size) };

        if (!string.IsNullOrWhiteSpace(additionalClasses))
        {
            // Trim removes only leading and trailing whitespace, so spaces between several caller
            // classes are kept. Nothing removes a caller class that repeats one already in the
            // list.
            classes.Add(additionalClasses.Trim());
        }

        // Single-space joining yields one string ready to use as a class attribute value.
        return string.Join(" ", classes);
    }

    /// <summary>
    /// True only for names with an explicit entry. An unmapped name returns false even though
    /// GetIconClass still yields the fallback class for it.
    /// </summary>
    public static bool IconExists(IconName iconName)
    {
        return IconClassMap.ContainsKey(iconName);
    }

    /// <summary>
    /// Builds a new dictionary and new lists on every call, so callers may change the result
    /// without affecting later calls or the icon tables, at the cost of allocating the whole
    /// structure each time.
    /// </summary>
    public static Dictionary<string, List<IconName>> GetIconsByCategory()
    {
        // The lists are typed by hand and not derived from IconClassMap. Share, Link and Unlink
        // appear under "Social" here, while the map's comments put them with Tools. A name listed
        // here but missing from the map would still render as the fallback help icon. Both aliases
        // of a shared glyph are listed, such as DotsVertical with MoreVertical under "UI", and
        // CheckCircle under "Status" with CircleCheck under "Progress".
        return new Dictionary<string, List<IconName>>
        {
            ["Navigation"] = new List<IconName>
            {
                IconName.Home, IconName.Menu, IconName.Menu2,
                IconName.ArrowLeft, IconName.ArrowRight, IconName.ArrowUp, IconName.ArrowDown,
                IconName.ChevronLeft, IconName.ChevronRight, IconName.ChevronUp, IconName.ChevronDown,
                IconName.ChevronsLeft, IconName.ChevronsRight, IconName.ChevronsUp, IconName.ChevronsDown
            },
            ["Actions"] = new List<IconName>
            {
                IconName.X, IconName.Plus, IconName.Minus, IconName.Check,
                IconName.Edit, IconName.Trash, IconName.Save,
                IconName.Download, IconName.Upload, IconName.Copy, IconName.Clipboard,
                IconName.Refresh, IconName.RotateClockwise, IconName.ExternalLink
            },
            ["UI"] = new List<IconName>
            {
                IconName.Search, IconName.Settings, IconName.User, IconName.Users,
                IconName.UserCircle, IconName.DotsVertical, IconName.Dots, IconName.MoreVertical, IconName.MoreHorizontal,
                IconName.GripVertical, IconName.GripHorizontal
            },
            ["Visibility"] = new List<IconName>
            {
                IconName.Eye, IconName.EyeOff, IconName.Lock, IconName.LockOpen, IconName.Key
            },
            ["Files"] = new List<IconName>
            {
                IconName.File, IconName.FileText, IconName.Files,
                IconName.Folder, IconName.FolderOpen, IconName.Photo,
                IconName.FileUpload, IconName.FileDownload
            },
            ["Communication"] = new List<IconName>
            {
                IconName.Mail, IconName.Message, IconName.MessageCircle,
                IconName.Phone, IconName.Bell, IconName.BellOff, IconName.Send
            },
            ["DateTime"] = new List<IconName>
            {
                IconName.Calendar, IconName.Clock, IconName.CalendarEvent, IconName.Hourglass
            },
            ["Status"] = new List<IconName>
            {
                IconName.InfoCircle, IconName.AlertCircle, IconName.AlertTriangle,
                IconName.CheckCircle, IconName.XCircle, IconName.HelpCircle, IconName.ExclamationCircle
            },
            ["Social"] = new List<IconName>
            {
                IconName.Heart, IconName.HeartFilled, IconName.Star, IconName.StarFilled,
                IconName.ThumbUp, IconName.ThumbDown, IconName.Share, IconName.Link, IconName.Unlink
            },
            ["Commerce"] = new List<IconName>
            {
                IconName.ShoppingCart, IconName.CreditCard, IconName.CurrencyDollar, IconName.Wallet, IconName.Receipt
            },
            ["Charts"] = new List<IconName>
            {
                IconName.ChartBar, IconName.ChartLine, IconName.ChartPie,
                IconName.TrendingUp, IconName.TrendingDown
            },
            ["Tools"] = new List<IconName>
            {
                IconName.Filter, IconName.SortAscending, IconName.SortDescending, IconName.Adjustments
            },
            ["Media"] = new List<IconName>
            {
                IconName.PlayerPlay, IconName.PlayerPause, IconName.PlayerStop, IconName.Volume, IconName.VolumeOff
            },
            ["Progress"] = new List<IconName>
            {
                IconName.Loader, IconName.Loader2, IconName.CircleCheck, IconName.Progress
            },
            ["Layout"] = new List<IconName>
            {
                IconName.Layout, IconName.LayoutGrid, IconName.LayoutList, IconName.Columns, IconName.Rows
            },
            ["Power"] = new List<IconName>
            {
                IconName.Power, IconName.Logout, IconName.Login, IconName.SwitchHorizontal, IconName.SwitchVertical
            },
            ["Devices"] = new List<IconName>
            {
                IconName.DeviceDesktop, IconName.DeviceMobile, IconName.DeviceTablet, IconName.Printer
            },
            ["Weather"] = new List<IconName>
            {
                IconName.Sun, IconName.Moon, IconName.Cloud
            },
            ["Misc"] = new List<IconName>
            {
                IconName.Code, IconName.Terminal, IconName.Briefcase, IconName.Book,
                IconName.Bookmark, IconName.Flag, IconName.Tag, IconName.MapPin, IconName.Compass,
                IconName.World, IconName.Shield, IconName.Award, IconName.Puzzle, IconName.Palette, IconName.Paint
            }
        };
    }
}
