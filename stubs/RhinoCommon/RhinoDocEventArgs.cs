// Stand-in for RhinoCommon's document event argument classes of namespace Rhino (DocumentEventArgs, DocumentOpenEventArgs).
using System;

namespace Rhino
{
    public class DocumentEventArgs : EventArgs
    {
        public DocumentEventArgs(RhinoDoc doc) { Document = doc; }
        public RhinoDoc Document { get; }
    }
}
