// Stand-in for Grasshopper's Grasshopper.Kernel.GH_Convert: geometry out of goo, goo out of plain values, and the casts of the data access.
using System;
using System.Drawing;
using System.Globalization;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public static class GH_Convert
    {
        /// <summary>The geometry inside goo or a plain value; points become point objects, lines and polylines curves; null otherwise.</summary>
        public static GeometryBase ToGeometryBase(object data)
        {
            if (data is IGH_Goo goo)
            {
                data = goo.ScriptVariable();
            }

            switch (data)
            {
                case GeometryBase geometry:
                    return geometry;
                case Point3d point:
                    return new Rhino.Geometry.Point(point);
                case Line line:
                    return new LineCurve(line);
                case Polyline polyline:
                    return new PolylineCurve(polyline);
                default:
                    return null;
            }
        }

        /// <summary>Wraps a plain value in the goo Grasshopper uses for its type; goo passes through; null stays null.</summary>
        public static IGH_Goo ToGoo(object data)
        {
            switch (data)
            {
                case null: return null;
                case IGH_Goo goo: return goo;
                case double d: return new GH_Number(d);
                case float f: return new GH_Number(f);
                case int i: return new GH_Integer(i);
                case bool b: return new GH_Boolean(b);
                case string s: return new GH_String(s);
                case Color c: return new GH_Colour(c);
                case Point3d p: return new GH_Point(p);
                case Vector3d v: return new GH_Vector(v);
                case Plane pl: return new GH_Plane(pl);
                case Line l: return new GH_Line(l);
                case Polyline poly: return new GH_Curve(new PolylineCurve(poly));
                case Curve crv: return new GH_Curve(crv);
                case Surface srf: return new GH_Surface(srf);
                case Brep brep: return new GH_Brep(brep);
                case Mesh mesh: return new GH_Mesh(mesh);
                case TextEntity text: return new GH_TextEntity(text);
                case GeometryBase geometry: return new GH_GeometryWrapper(geometry);
                default: return new GH_ObjectWrapper(data);
            }
        }

        /// <summary>
        /// The cast GetData makes: goo of the wanted type as it is, then the goo's own CastTo, then its
        /// value when that is of the wanted type, then new goo of the wanted type, then number, text and
        /// bool conversions (numbers to integers round).
        /// </summary>
        internal static bool TryCast<T>(IGH_Goo goo, out T value)
        {
            value = default(T);
            if (goo == null)
            {
                return false;
            }

            if (goo is T same)
            {
                value = same;
                return true;
            }

            T cast = default(T);
            if (goo.CastTo(ref cast))
            {
                value = cast;
                return true;
            }

            object raw = goo.ScriptVariable();
            if (raw is T plain)
            {
                value = plain;
                return true;
            }

            if (typeof(IGH_Goo).IsAssignableFrom(typeof(T)) && ToGoo(raw) is T wrapped)
            {
                value = wrapped;
                return true;
            }

            if (raw is IConvertible convertible && (typeof(T).IsPrimitive || typeof(T) == typeof(string)))
            {
                try
                {
                    object converted = typeof(T) == typeof(int) && !(raw is string) && !(raw is bool)
                        ? (object)(int)Math.Round(convertible.ToDouble(CultureInfo.InvariantCulture), MidpointRounding.AwayFromZero)
                        : typeof(T) == typeof(bool) && raw is string text
                            ? (object)bool.Parse(text.Trim())
                            : Convert.ChangeType(raw, typeof(T), CultureInfo.InvariantCulture);
                    value = (T)converted;
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return false;
        }
    }
}
