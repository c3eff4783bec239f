/*
 * Lets the user pick one or more objects and sets each one's color source to the given value,
 * changing only that property. A cancelled or failed pick returns the picker's own result. Redraw
 * is switched off while objects change and is followed by a single redraw.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;

namespace galvaVex.ColorCommands
{
    static class ColorSourceHelper
    {
        public static Result PickAndSetSource(RhinoDoc doc, string s_prompt, ObjectColorSource source)
        {
            GetObject v_go1 = new GetObject();
            v_go1.SetCommandPrompt(s_prompt);
            // At least one object is required and there is no upper limit.
            v_go1.GetMultiple(1, 0);
            if (v_go1.CommandResult() != Result.Success) return v_go1.CommandResult();

            doc.Views.RedrawEnabled = false;
            foreach (ObjRef v_ref in v_go1.Objects())
            {
                RhinoObject table_object = v_ref.Object();
                if (table_object == null) continue;

                ObjectAttributes object_attributes = table_object.Attributes.Duplicate();
                object_attributes.ColorSource = source;
                doc.Objects.ModifyAttributes(table_object, object_attributes, true);
            }
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
