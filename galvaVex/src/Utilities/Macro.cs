/*
 * Runs Rhino command macros; RunAndCollect also returns the objects a macro added to a given
 * document, gathered from the AddRhinoObject event while the script runs.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;

namespace galvaVex.Utilities
{
    internal static class Macro
    {
        public static bool Run(string s_macro, bool b_echo)
        {
            return RhinoApp.RunScript(s_macro, b_echo);
        }

        public static List<RhinoObject> RunAndCollect(RhinoDoc doc, string s_macro, bool b_echo)
        {
            List<RhinoObject> v_added = new List<RhinoObject>();

            EventHandler<RhinoObjectEventArgs> handler = (sender, e) =>
            {
                if (e.TheObject == null) return;
                RhinoDoc v_eventDoc = e.TheObject.Document;
                // Objects added to another open document are ignored; if either document is null,
                // the object is kept.
                if (v_eventDoc != null && doc != null && v_eventDoc.RuntimeSerialNumber != doc.RuntimeSerialNumber)
                    return;
                v_added.Add(e.TheObject);
            };

            RhinoDoc.AddRhinoObject += handler;

            try
            {
                RhinoApp.RunScript(s_macro, b_echo);
            }
            finally
            {
                // Unsubscribing in finally stops the static event from keeping this handler if
                // RunScript throws.
                RhinoDoc.AddRhinoObject -= handler;
            }

            List<RhinoObject> v_out = new List<RhinoObject>(v_added.Count);
            // Objects added and then deleted during the macro are dropped; RunScript's return
            // value is not used, so an empty list can mean failure or no output.
            foreach (RhinoObject v_obj in v_added)
            {
                if (v_obj == null) continue;
                if (v_obj.IsDeleted) continue;
                v_out.Add(v_obj);
            }

            return v_out;
        }
    }
}
