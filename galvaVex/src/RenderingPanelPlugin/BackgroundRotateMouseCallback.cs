/*
 * Turns an Alt plus left-button drag in a Rhino viewport into left-or-right steps on the
 * SectionBackground it was built with. A press starts the drag and records the cursor. Each move
 * while dragging compares the new cursor X with the previous one and reports the direction. The
 * left-button release ends the drag, and SetMouseDragging tells the section when dragging starts
 * and stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using ZensaVan;
using ZensaVan.EtoCommonLib.Controls;

namespace galvaVex.RenderingPanelPlugin
{
    //**--------------------------------------------------------------------------------------------
    public class BackgroundRotateMouseCallback : MouseCallback
    {
        //--------------------------------------------------------------------------------------------
        SectionBackground _section;
        /// <summary>
        /// Cursor position of the last press or move, in viewport pixels; each move is compared
        /// against it.
        /// </summary>
        System.Drawing.Point _point;
        bool _isDragging;
        //--------------------------------------------------------------------------------------------
        public BackgroundRotateMouseCallback(SectionBackground p_section)
        {
            _section = p_section;
        }
        //--------------------------------------------------------------------------------------------
        protected override void OnMouseDown(MouseCallbackEventArgs e)
        {
            // If it is the primary button and alt key is pressed, record the mouse position
            if (e.MouseButton == MouseButton.Left && (Keyboard.Modifiers & Keys.Alt) == Keys.Alt)
            {
                _isDragging = true;
                _section.SetMouseDragging(true);

                // Record the mouse point
                _point = e.ViewportPoint;
                // Cancelling keeps Rhino from handling this press itself; the moves and the
                // release below are cancelled the same way while dragging.
                e.Cancel = true;
            }
        }
        //--------------------------------------------------------------------------------------------
        protected override void OnMouseMove(MouseCallbackEventArgs e)
        {
            // If dragging, calculate the point moving
            if (this._isDragging)
            {
                System.Drawing.Point currentLocation = e.ViewportPoint;
                // True for any move whose X is at or left of the last one, so a purely vertical
                // move counts as left; e.g. X 120 then 118 gives true, 120 then 125 false.
                _section.Slider_MoveLeftRight(currentLocation.X <= _point.X);
                
                // Moving the reference along makes every event report only its own step, not the
                // distance from the press.
                _point = currentLocation;

                e.Cancel = true;
            }
        }
        //--------------------------------------------------------------------------------------------

        protected override void OnMouseUp(MouseCallbackEventArgs e)
        {
            // If lbutton and _isDragging, change ,false
            if (e.MouseButton == MouseButton.Left && this._isDragging)
            {
                _isDragging = false;
                _section.SetMouseDragging(false);
                e.Cancel = true;
            }
        }
    }
}
