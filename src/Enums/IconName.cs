/*
 * Lists icon names grouped by theme under comment headings, with Home first and therefore holding
 * value zero. Values follow declaration order, so each member's number depends on every member
 * above it, and inserting a name mid-list shifts the numbers of all later ones.
 */
namespace RalvoVio.UI.Enums;

public enum IconName
{
    // Navigation & Direction
    Home,
    Menu,
    Menu2,
    ArrowLeft,
    ArrowRight,
    ArrowUp,
    ArrowDown,
    ChevronLeft,
    ChevronRight,
    ChevronUp,
    ChevronDown,
    ChevronsLeft,
    ChevronsRight,
    ChevronsUp,
    ChevronsDown,

    // Actions
    X,
    Plus,
    Minus,
    Check,
    Edit,
    Trash,
    Save,
    Download,
    Upload,
    Copy,
    Clipboard,
    Refresh,
    RotateClockwise,
    ExternalLink,
    Search,
    Settings,

    // User & People
    User,
    Users,
    UserCircle,

    // Menu & Utilities
    DotsVertical,
    Dots,
    /// <summary>
    /// MoreVertical is its own member with its own value, separate from DotsVertical; the two are
    /// not aliases.
    /// </summary>
    MoreVertical,
    MoreHorizontal,
    GripVertical,
    GripHorizontal,
    Eye,
    EyeOff,
    Lock,
    LockOpen,
    Key,

    // File & Document
    File,
    FileText,
    Files,
    Folder,
    FolderOpen,
    Photo,
    FileUpload,
    FileDownload,

    // Communication
    Mail,
    Message,
    MessageCircle,
    Phone,
    Bell,
    BellOff,
    Send,

    // Time & Calendar
    Calendar,
    Clock,
    CalendarEvent,
    Hourglass,

    // Information & Alert
    InfoCircle,
    AlertCircle,
    AlertTriangle,
    /// <summary>
    /// CheckCircle here and CircleCheck in the media group are distinct members with different
    /// values.
    /// </summary>
    CheckCircle,
    XCircle,
    HelpCircle,
    ExclamationCircle,

    // Social & Interaction
    Heart,
    /// <summary>
    /// Each filled variant directly follows its outline form, so HeartFilled equals Heart plus one.
    /// </summary>
    HeartFilled,
    Star,
    StarFilled,
    ThumbUp,
    ThumbDown,
    ShoppingCart,
    CreditCard,
    CurrencyDollar,
    Wallet,
    Receipt,

    // Chart & Analytics
    ChartBar,
    ChartLine,
    ChartPie,
    TrendingUp,
    TrendingDown,
    Filter,
    SortAscending,
    SortDescending,
    Adjustments,

    // Media & Control
    Share,
    Link,
    Unlink,
    PlayerPlay,
    PlayerPause,
    PlayerStop,
    Volume,
    VolumeOff,
    Loader,
    /// <summary>
    /// Loader and Loader2 are separate members with consecutive values.
    /// </summary>
    Loader2,
    CircleCheck,
    Progress,

    // Layout & Display
    Layout,
    LayoutGrid,
    LayoutList,
    Columns,
    Rows,

    // System
    Power,
    Logout,
    Login,
    SwitchHorizontal,
    SwitchVertical,
    DeviceDesktop,
    DeviceMobile,
    DeviceTablet,
    Printer,
    Sun,
    Moon,
    Cloud,

    // Developer & Tech
    Code,
    Terminal,
    Briefcase,

    // Other Common
    Book,
    Bookmark,
    Flag,
    Tag,
    MapPin,
    Compass,
    World,
    Shield,
    Award,
    Puzzle,
    Palette,
    /// <summary>
    /// Last member; appending new names after it leaves all existing values unchanged.
    /// </summary>
    Paint
}
