#pragma warning disable 1591
#pragma warning restore 1591
namespace RalvoVio.UI
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Components;
    /// <summary>
    /// Empty component that only carries the namespace imports for the UI components; it renders
    /// nothing.
    /// </summary>
    public class _Imports : global::Microsoft.AspNetCore.Components.ComponentBase
    {
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
        }
    }
}
