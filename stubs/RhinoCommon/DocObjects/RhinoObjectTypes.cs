// Stand-in for RhinoCommon's RhinoObject subclasses (CurveObject, BrepObject, InstanceObject, DetailViewObject, GripObject...).
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public class CurveObject : RhinoObject { }
    public class BrepObject : RhinoObject { }
    public class ExtrusionObject : RhinoObject { }
    public class SurfaceObject : RhinoObject { }
    public class MeshObject : RhinoObject { }
    public class SubDObject : RhinoObject { }
    public class PointObject : RhinoObject { }
    public class TextDotObject : RhinoObject { }
    public abstract class AnnotationObjectBase : RhinoObject { }
    public class TextObject : AnnotationObjectBase { }
    public class DimensionObject : AnnotationObjectBase { }
    public class ClippingPlaneObject : RhinoObject { }

    /// <summary>A block instance: its geometry is an InstanceReferenceGeometry naming the definition.</summary>
    public class InstanceObject : RhinoObject
    {
        InstanceReferenceGeometry Reference => Geometry as InstanceReferenceGeometry;
        public InstanceDefinition InstanceDefinition => Reference == null ? null : Document?.InstanceDefinitions.FindId(Reference.ParentIdefId);
        public Transform InstanceXform => Reference?.Xform ?? Transform.Identity;
        public Point3d InsertionPoint { get { var p = Point3d.Origin; p.Transform(InstanceXform); return p; } }
    }

    /// <summary>A detail on a layout page. Made by the page view, which adds it with ObjectTable.AddRhinoObject.</summary>
    public class DetailViewObject : RhinoObject
    {
        public DetailViewObject(DetailView detail, Rhino.Display.RhinoViewport viewport)
        {
            m_geometry = detail;
            Viewport = viewport;
        }
        public DetailView DetailGeometry => Geometry as DetailView;
        public Rhino.Display.RhinoViewport Viewport { get; }
        public Transform WorldToPageTransform { get; set; } = Transform.Identity;
        public bool CommitViewportChanges() => Document != null && !IsDeleted;
        public override ObjectType ObjectType => ObjectType.Detail;
    }

    /// <summary>A grip of an object. The stand-in shows none, but one can be made for a given owner and place.</summary>
    public class GripObject : RhinoObject
    {
        public GripObject(Guid ownerId, int index, Point3d location)
        {
            OwnerId = ownerId;
            Index = index;
            CurrentLocation = location;
        }
        public Guid OwnerId { get; }
        public int Index { get; }
        public Point3d CurrentLocation { get; set; }
        public override ObjectType ObjectType => ObjectType.Grip;
    }
}
