/*
 * Holds the fixed sizes for padding, spacing and the angle edit width shared by the align panel's
 * layout.
 */
using Eto.Drawing;

namespace galvaVex.AlignPanel
{
    internal static class C
    {
        public static readonly int LABEL_PADDING = 17;
        public static readonly int RADIO_PADDING = 5;
        public static readonly int BUTTON_SPACING = 5;
        public static readonly int ANGLE_EDIT_WIDTH = 40;
    }
}
