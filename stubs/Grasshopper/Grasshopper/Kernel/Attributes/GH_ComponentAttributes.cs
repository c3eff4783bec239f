// Stand-in for Grasshopper's Grasshopper.Kernel.Attributes.GH_ComponentAttributes: a component's box, its parameter slots, the capsule drawing.
using System;
using System.Drawing;
using System.Linq;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.Kernel.Attributes
{
    public class GH_ComponentAttributes : GH_Attributes<GH_Component>
    {
        private const float SLOT_HEIGHT = 20f;
        private const float BOX_WIDTH = 24f;
        private const float GRIP = 3f;

        /// <summary>The component's own box, without the parameter slots.</summary>
        protected RectangleF m_innerBounds;

        public GH_ComponentAttributes(GH_Component owner) : base(owner)
        {
        }


        protected override void Layout()
        {
            RectangleF box = LayoutComponentBox(Owner);
            m_innerBounds = box;
            LayoutInputParams(Owner, box);
            LayoutOutputParams(Owner, box);
            Bounds = LayoutBounds(Owner, box);
        }

        /// <summary>A box 24 wide and 20 high per slot of the longer side, centred on the attributes' pivot.</summary>
        public static RectangleF LayoutComponentBox(GH_Component owner)
        {
            int rows = Math.Max(1, Math.Max(owner.Params.Input.Count, owner.Params.Output.Count));
            float height = rows * SLOT_HEIGHT;
            PointF pivot = owner.Attributes.Pivot;
            return new RectangleF(pivot.X - BOX_WIDTH / 2f, pivot.Y - height / 2f, BOX_WIDTH, height);
        }

        /// <summary>Stacks the inputs along the left side of the box, sharing its height.</summary>
        public static void LayoutInputParams(GH_Component owner, RectangleF componentBox)
        {
            LayoutSlots(owner.Params.Input, componentBox, true);
        }

        /// <summary>Stacks the outputs along the right side of the box, sharing its height.</summary>
        public static void LayoutOutputParams(GH_Component owner, RectangleF componentBox)
        {
            LayoutSlots(owner.Params.Output, componentBox, false);
        }

        private static void LayoutSlots(System.Collections.Generic.IList<IGH_Param> slots, RectangleF box, bool left)
        {
            if (slots.Count == 0)
            {
                return;
            }

            // Slot width follows the longest nickname, about 6 px a character.
            float width = Math.Max(20f, slots.Max(p => (p.NickName ?? string.Empty).Length) * 6f + 8f);
            float height = box.Height / slots.Count;
            for (int i = 0; i < slots.Count; i++)
            {
                var bounds = new RectangleF(left ? box.Left - width : box.Right, box.Top + i * height, width, height);
                slots[i].Attributes.Bounds = bounds;
                slots[i].Attributes.Pivot = new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
            }
        }

        /// <summary>The box together with every parameter slot.</summary>
        public static RectangleF LayoutBounds(GH_Component owner, RectangleF bounds)
        {
            foreach (IGH_Param param in owner.Params.Input.Concat(owner.Params.Output))
            {
                bounds = RectangleF.Union(bounds, param.Attributes.Bounds);
            }

            return bounds;
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel == GH_CanvasChannel.Wires)
            {
                RenderWires(graphics);
            }
            else if (channel == GH_CanvasChannel.Objects)
            {
                RenderComponentCapsule(canvas, graphics, true, true, false, true, true, true);
            }
        }

        // A straight line from each source's right edge to the input's left edge.
        private void RenderWires(Graphics graphics)
        {
            using (var pen = new Pen(Color.FromArgb(150, 0, 0, 0), 2f))
            {
                foreach (IGH_Param input in Owner.Params.Input)
                {
                    RectangleF to = input.Attributes.Bounds;
                    foreach (IGH_Param source in input.Sources)
                    {
                        RectangleF from = source.Attributes.Bounds;
                        // Grasshopper itself draws each wire as a curve between the two parameter
                        // grips; this stub joins the midpoints of the source's right edge and the
                        // input's left edge with a straight segment.
                        graphics.DrawLine(pen, from.Right, from.Y + from.Height / 2f, to.Left, to.Y + to.Height / 2f);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the box, the nickname, the parameter slots with their names and grips, and the message
        /// under the box. Jagged edges and zoomable elements are not drawn by this stand-in.
        /// </summary>
        protected void RenderComponentCapsule(GH_Canvas canvas, Graphics graphics, bool drawComponentBaseBox, bool drawComponentNameBox, bool drawJaggedEdges, bool drawParameterGrips, bool drawParameterNames, bool drawZuiElements)
        {
            Color edge = Owner.RuntimeMessageLevel == GH_RuntimeMessageLevel.Error ? Color.FromArgb(255, 150, 0, 0)
                : Owner.RuntimeMessageLevel == GH_RuntimeMessageLevel.Warning ? Color.FromArgb(255, 200, 120, 0)
                : Color.FromArgb(255, 40, 40, 40);

            if (drawComponentBaseBox)
            {
                using (var fill = new SolidBrush(Color.FromArgb(255, 190, 190, 190)))
                using (var pen = new Pen(edge))
                {
                    graphics.FillRectangle(fill, Bounds);
                    graphics.DrawRectangle(pen, Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
                    graphics.DrawRectangle(pen, m_innerBounds.X, m_innerBounds.Y, m_innerBounds.Width, m_innerBounds.Height);
                }
            }

            if (drawComponentNameBox)
            {
                DrawText(graphics, Owner.NickName, m_innerBounds, Color.Black);
            }

            foreach (IGH_Param param in Owner.Params.Input.Concat(Owner.Params.Output))
            {
                RectangleF slot = param.Attributes.Bounds;
                bool input = Owner.Params.Input.Contains(param);
                if (drawParameterNames)
                {
                    DrawText(graphics, param.NickName, slot, Color.Black);
                }

                if (drawParameterGrips)
                {
                    float x = input ? slot.Left : slot.Right;
                    float y = slot.Y + slot.Height / 2f;
                    using (var fill = new SolidBrush(Color.White))
                    using (var pen = new Pen(edge))
                    {
                        graphics.FillEllipse(fill, x - GRIP, y - GRIP, GRIP * 2f, GRIP * 2f);
                        graphics.DrawEllipse(pen, x - GRIP, y - GRIP, GRIP * 2f, GRIP * 2f);
                    }
                }
            }

            if (!string.IsNullOrEmpty(Owner.Message))
            {
                DrawText(graphics, Owner.Message, new RectangleF(Bounds.X, Bounds.Bottom, Bounds.Width, SLOT_HEIGHT), Color.Black);
            }
        }
    }
}
