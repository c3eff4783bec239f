// Stand-in for Grasshopper's IGH_DocumentObject, IGH_Attributes and IGH_Param: the members this project and the host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Data;

namespace Grasshopper.Kernel
{
    public interface IGH_DocumentObject
    {
        Guid InstanceGuid { get; }
        Guid ComponentGuid { get; }
        string Name { get; set; }
        string NickName { get; set; }
        string Description { get; set; }
        string Category { get; set; }
        string SubCategory { get; set; }
        IGH_Attributes Attributes { get; set; }

        void CreateAttributes();
        GH_Document OnPingDocument();
        void ExpireSolution(bool recompute);
    }

    public interface IGH_Attributes
    {
        RectangleF Bounds { get; set; }
        PointF Pivot { get; set; }

        void ExpireLayout();
        void PerformLayout();
        void RenderToCanvas(GH_Canvas canvas, GH_CanvasChannel channel);

        GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToMouseMove(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToMouseUp(GH_Canvas sender, GH_CanvasMouseEvent e);
        GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e);
    }

    public interface IGH_Param : IGH_DocumentObject
    {
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        Type Type { get; }

        int SourceCount { get; }
        IList<IGH_Param> Sources { get; }
        IList<IGH_Param> Recipients { get; }
        void AddSource(IGH_Param source);
        void RemoveSource(IGH_Param source);
        void RemoveAllSources();
        void IsolateObject();

        // Data of the current solution: what a host set, or what was collected from the sources or the persistent data.
        IGH_Structure VolatileData { get; }
        int VolatileDataCount { get; }
        void AddVolatileData(GH_Path path, int index, object data);
        void AddVolatileDataList(GH_Path path, IEnumerable list);
        void ClearData();
        void CollectData();
    }

    public interface IGH_BakeAwareData
    {
        bool BakeGeometry(Rhino.RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, out Guid obj_guid);
    }
}
