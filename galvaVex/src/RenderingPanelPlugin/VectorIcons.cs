/*
 * Holds two 24-by-24 SVG icons as string constants, each with {0} as its fill value, a format slot
 * meant for a colour.
 */
namespace galvaVex.RenderingPanelPlugin
{
    public static class VectorIcons
    {
        public const string PLUS =
        @"<svg xmlns=""http://www.w3.org/2000/svg"" viewBox=""0 0 24 24""><path fill=""{0}"" d=""M19,13h-6v6h-2v-6H5v-2h6V5h2v6h6V13z""/></svg>";
        public const string MINUS =
        @"<svg xmlns=""http://www.w3.org/2000/svg"" viewBox=""0 0 24 24""><path fill=""{0}"" d=""M19,13H5v-2h14V13z""/></svg>";
    }
}
