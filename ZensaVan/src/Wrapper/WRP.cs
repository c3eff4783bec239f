using System;
using Rhino;

namespace ZensaVan.Wrapper
{
    /// <summary>
    /// Wraps document changes.
    /// </summary>
    public static class WRP
    {
        /// <summary>
        /// Runs the action inside one undo record of the active document, named by the description,
        /// so a single Undo reverts all it changed; the views are redrawn afterwards.
        /// </summary>
        public static void PerformUndoableAction(string s_description, Action v_action)
        {
            var v_doc = RhinoDoc.ActiveDoc;
            uint n_record = v_doc.BeginUndoRecord(s_description);
            try
            {
                v_action();
            }
            finally
            {
                v_doc.EndUndoRecord(n_record);
                v_doc.Views.Redraw();
            }
        }
    }
}
