namespace galvaVex.RenderingPanelPlugin
{
    /// <summary>
    /// Shared sizes, in pixels, for laying out the rendering panel's sections, and the slider
    /// range that the light intensity starts from.
    /// </summary>
    internal static class C
    {
        public static readonly int CONTROL_HEIGHT = 24;
        public static readonly int PADDING = 5;
        public static readonly int SPACING = 5;
        public static readonly int ANGLE_EDIT_WIDTH = 40;
        /// <summary>The light intensity slider's first maximum, doubled as brighter values come in.</summary>
        public static readonly int DEFAULT_MAX_INTENSITY = 2;
    }
}
