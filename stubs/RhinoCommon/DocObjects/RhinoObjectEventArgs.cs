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

    /// <summary>
    /// Empty here, whereas RhinoCommon's version carries Selected and the affected RhinoObjects.
    /// </summary>
    public class RhinoObjectSelectionEventArgs : EventArgs
    {
    }

    public class RhinoDeselectAllObjectsEventArgs : EventArgs
    {
    }

    public class RhinoReplaceObjectEventArgs : EventArgs
    {
        public RhinoReplaceObjectEventArgs(RhinoObject oldObject, RhinoObject newObject) { ObjectId = oldObject?.Id ?? newObject?.Id ?? Guid.Empty; }
        public Guid ObjectId { get; }
    }

    public class RhinoModifyObjectAttributesEventArgs : EventArgs
    {
        public RhinoModifyObjectAttributesEventArgs(RhinoObject obj) { RhinoObject = obj; }
        public RhinoObject RhinoObject { get; }
    }
}
