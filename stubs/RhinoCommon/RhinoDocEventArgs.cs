// Stand-in for RhinoCommon's document event argument classes of namespace Rhino (DocumentEventArgs, DocumentOpenEventArgs).
using System;

namespace Rhino
{
    public class DocumentEventArgs : EventArgs
    {
        public DocumentEventArgs(RhinoDoc doc) { Document = doc; }
        public RhinoDoc Document { get; }
        public uint DocumentSerialNumber => Document?.RuntimeSerialNumber ?? 0;
        public int DocumentId => Document?.DocumentId ?? 0;
    }

    public class DocumentOpenEventArgs : DocumentEventArgs
    {
        public DocumentOpenEventArgs(RhinoDoc doc, string fileName, bool merge, bool reference) : base(doc)
        { FileName = fileName; Merge = merge; Reference = reference; }
        public string FileName { get; }
        public bool Merge { get; }
        public bool Reference { get; }
    }
}
