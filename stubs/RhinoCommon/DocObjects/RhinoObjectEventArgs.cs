// Stand-in for RhinoCommon's object event argument classes of Rhino.DocObjects.
using System;

namespace Rhino.DocObjects
{
    public class RhinoObjectEventArgs : EventArgs
    {
        public RhinoObjectEventArgs(RhinoObject theObject) { TheObject = theObject; ObjectId = theObject?.Id ?? Guid.Empty; }
        public RhinoObject TheObject { get; }
        public Guid ObjectId { get; }
    }

    public class RhinoObjectSelectionEventArgs : EventArgs
    {
        public RhinoObjectSelectionEventArgs(RhinoDoc doc, RhinoObject[] objects, bool selected)
        { Document = doc; RhinoObjects = objects ?? new RhinoObject[0]; Selected = selected; }
        public RhinoDoc Document { get; }
        public RhinoObject[] RhinoObjects { get; }
        public bool Selected { get; }
    }

    public class RhinoDeselectAllObjectsEventArgs : EventArgs
    {
        public RhinoDeselectAllObjectsEventArgs(RhinoDoc doc, int count) { Document = doc; ObjectCount = count; }
        public RhinoDoc Document { get; }
        public int ObjectCount { get; }
    }

    public class RhinoReplaceObjectEventArgs : EventArgs
    {
        public RhinoReplaceObjectEventArgs(RhinoDoc doc, RhinoObject oldObject, RhinoObject newObject)
        { Document = doc; OldRhinoObject = oldObject; NewRhinoObject = newObject; ObjectId = oldObject?.Id ?? newObject?.Id ?? Guid.Empty; }
        public RhinoDoc Document { get; }
        public Guid ObjectId { get; }
        public RhinoObject OldRhinoObject { get; }
        public RhinoObject NewRhinoObject { get; }
    }

    public class RhinoModifyObjectAttributesEventArgs : EventArgs
    {
        public RhinoModifyObjectAttributesEventArgs(RhinoDoc doc, RhinoObject obj, ObjectAttributes oldAttributes, ObjectAttributes newAttributes)
        { Document = doc; RhinoObject = obj; OldAttributes = oldAttributes; NewAttributes = newAttributes; }
        public RhinoDoc Document { get; }
        public RhinoObject RhinoObject { get; }
        public ObjectAttributes OldAttributes { get; }
        public ObjectAttributes NewAttributes { get; }
    }
}
