// Stand-in for Grasshopper's geometric goo types GH_Point, GH_Vector, GH_Plane, GH_Line, GH_Curve, GH_Surface, GH_Brep, GH_Mesh and GH_TextEntity.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public class GH_Point : GH_GeometricGoo<Point3d>
    {
        public GH_Point() { }
        public GH_Point(Point3d value) : base(value) { }

        /// <summary>
        /// This stub casts only Point3d values, while Grasshopper's GH_Point also parses coordinate
        /// text such as "1,2,3".
        /// </summary>
        public override string TypeName => "Point";
    }

    public class GH_Vector : GH_GeometricGoo<Vector3d>
    {
        public GH_Vector() { }
        public GH_Vector(Vector3d value) : base(value) { }

        public override string TypeName => "Vector";
    }

    public class GH_Plane : GH_GeometricGoo<Plane>
    {
        public GH_Plane() { }
        public GH_Plane(Plane value) : base(value) { }

        public override string TypeName => "Plane";
    }

    public class GH_Line : GH_GeometricGoo<Line>
    {
        public GH_Line() { }
        public GH_Line(Line value) : base(value) { }

        public override string TypeName => "Line";
    }

    public class GH_Curve : GH_GeometricGoo<Curve>
    {
        public GH_Curve() { }
        public GH_Curve(Curve value) : base(value) { }

        public override string TypeName => "Curve";

        /// <summary>Also takes a line or a polyline, as a curve.</summary>
        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            // Only lines, polylines and Curve values convert in this stub, while Grasshopper's
            // GH_Curve also takes circles and arcs.
            switch (source)
            {
                case Line line:
                    m_value = new LineCurve(line);
                    return true;
                case Polyline polyline:
                    m_value = new PolylineCurve(polyline);
                    return true;
                default:
                    return base.CastFrom(source);
            }
        }
    }

    public class GH_Surface : GH_GeometricGoo<Surface>
    {
        public GH_Surface() { }
        public GH_Surface(Surface value) : base(value) { }

        public override string TypeName => "Surface";
    }

    public class GH_Brep : GH_GeometricGoo<Brep>
    {
        public GH_Brep() { }
        public GH_Brep(Brep value) : base(value) { }

        public override string TypeName => "Brep";

        /// <summary>Also takes a surface, as its brep.</summary>
        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            // Only surfaces are turned into breps in this stub, while Grasshopper's GH_Brep also
            // converts boxes.
            if (source is Surface surface)
            {
                m_value = surface.ToBrep();
                return m_value != null;
            }

            return base.CastFrom(source);
        }
    }

    public class GH_Mesh : GH_GeometricGoo<Mesh>
    {
        public GH_Mesh() { }
        public GH_Mesh(Mesh value) : base(value) { }

        public override string TypeName => "Mesh";
    }

    public class GH_TextEntity : GH_GeometricGoo<TextEntity>
    {
        public GH_TextEntity() { }
        public GH_TextEntity(TextEntity value) : base(value) { }

        public override string TypeName => "Text Entity";
    }

    /// <summary>Any other geometry handed to a geometry parameter (a SubD, an extrusion, a block instance...).</summary>
    internal sealed class GH_GeometryWrapper : GH_GeometricGoo<GeometryBase>
    {
        public GH_GeometryWrapper() { }
        public GH_GeometryWrapper(GeometryBase value) : base(value) { }

        public override string TypeName => m_value == null ? "Geometry" : m_value.GetType().Name;
    }
}
