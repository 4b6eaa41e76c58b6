using RalvoVio.UI.Enums;
using Microsoft.AspNetCore.Components;

namespace RalvoVio.UI.Components.Tooltip;

public partial class Tooltip : TooltipBase
{
}
