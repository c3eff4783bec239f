// Stand-in for RhinoCommon's Rhino.Input.RhinoGet: one-call getters built on the Get classes (typed input, selected objects).
using System;
using System.Collections.Generic;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Rhino.Input
{
    public static class RhinoGet
    {
        public static Result GetPoint(string prompt, bool acceptNothing, out Point3d point)
        {
            point = Point3d.Unset;
            var gp = new GetPoint();
            gp.SetCommandPrompt(prompt);
            gp.AcceptNothing(acceptNothing);
            if (gp.Get() == GetResult.Point) point = gp.Point();
            return gp.CommandResult();
        }

        /// <summary>
        /// The doc and mesh id are ignored in this stub, so the answer is a plain typed point and
        /// is not held to the mesh as RhinoCommon holds it.
        /// </summary>
        public static Result GetPointOnMesh(RhinoDoc doc, Guid meshObjectId, string prompt, bool acceptNothing, out Point3d point)
            => GetPoint(prompt, acceptNothing, out point);

        public static Result GetNumber(string prompt, bool acceptNothing, ref double outputNumber)
            => GetNumber(prompt, acceptNothing, ref outputNumber, double.MinValue, double.MaxValue);

        public static Result GetNumber(string prompt, bool acceptNothing, ref double outputNumber, double lowerLimit, double upperLimit)
        {
            var gn = new GetNumber();
            gn.SetCommandPrompt(prompt);
            gn.AcceptNothing(acceptNothing);
            if (RhinoMath.IsValidDouble(outputNumber)) gn.SetDefaultNumber(outputNumber);
            gn.SetLowerLimit(lowerLimit, false);
            gn.SetUpperLimit(upperLimit, false);
            if (gn.Get() == GetResult.Number) outputNumber = gn.Number();
            return gn.CommandResult();
        }

        public static Result GetString(string prompt, bool acceptNothing, ref string outputString)
        {
            var gs = new GetString();
            gs.SetCommandPrompt(prompt);
            gs.AcceptNothing(acceptNothing);
            if (!string.IsNullOrEmpty(outputString)) gs.SetDefaultString(outputString);
            if (gs.Get() == GetResult.String) outputString = gs.StringResult();
            return gs.CommandResult();
        }

        /// <summary>Options offPrompt and onPrompt: picking one sets the value (Success); Enter keeps it (Nothing when accepted).</summary>
        public static Result GetBool(string prompt, bool acceptNothing, string offPrompt, string onPrompt, ref bool boolValue)
        {
            var go = new GetOption();
            go.SetCommandPrompt(prompt);
            go.SetCommandPromptDefault(boolValue ? onPrompt : offPrompt);
            go.AcceptNothing(acceptNothing);
            int off = go.AddOption(offPrompt);
            int on = go.AddOption(onPrompt);
            var r = go.Get();
            if (r == GetResult.Option)
            {
                boolValue = go.OptionIndex() == on;
                return Result.Success;
            }
            return go.CommandResult();
        }

        public static Result GetOneObject(string prompt, bool acceptNothing, ObjectType filter, out ObjRef rhObject)
        {
            rhObject = null;
            var go = new GetObject();
            go.SetCommandPrompt(prompt);
            go.AcceptNothing(acceptNothing);
            go.GeometryFilter = filter;
            if (go.Get() == GetResult.Object) rhObject = go.Object(0);
            return go.CommandResult();
        }

        public static Result GetMultipleObjects(string prompt, bool acceptNothing, ObjectType filter, out ObjRef[] rhObjects)
        {
            rhObjects = null;
            var go = new GetObject();
            go.SetCommandPrompt(prompt);
            go.AcceptNothing(acceptNothing);
            go.GeometryFilter = filter;
            if (go.GetMultiple(1, 0) == GetResult.Object) rhObjects = go.Objects();
            return go.CommandResult();
        }

        /// <summary>Two typed corners of the base rectangle (world XY) and a typed height (a number, or a point whose Z is taken).</summary>
        public static Result GetBox(out Box box)
        {
            box = BoxStandIn.Unset;
            var g1 = new GetPoint();
            g1.SetCommandPrompt("First corner of base");
            if (g1.Get() != GetResult.Point) return g1.CommandResult();
            var a = g1.Point();
            var g2 = new GetPoint();
            g2.SetCommandPrompt("Other corner of base");
            g2.SetBasePoint(a, true);
            if (g2.Get() != GetResult.Point) return g2.CommandResult();
            var b = g2.Point();
            var g3 = new GetPoint();
            g3.SetCommandPrompt("Height");
            g3.AcceptNumber(true);
            var r = g3.Get();
            double h;
            if (r == GetResult.Number) h = g3.Number();
            else if (r == GetResult.Point) h = g3.Point().Z - a.Z;
            else return g3.CommandResult();
            box = BoxStandIn.Make(a, b, h);
            return Result.Success;
        }
    }
}

namespace Rhino.Input
{
    static class BoxStandIn
    {
        internal static Rhino.Geometry.Box Unset => Rhino.Geometry.Box.Unset;

        // World-aligned box on the base rectangle a-b (in a's XY plane), height along Z.
        internal static Rhino.Geometry.Box Make(Rhino.Geometry.Point3d a, Rhino.Geometry.Point3d b, double height)
        {
            var plane = new Rhino.Geometry.Plane(a, Rhino.Geometry.Vector3d.XAxis, Rhino.Geometry.Vector3d.YAxis);
            double dx = b.X - a.X, dy = b.Y - a.Y;
            return new Rhino.Geometry.Box(plane,
                new Rhino.Geometry.Interval(System.Math.Min(0, dx), System.Math.Max(0, dx)),
                new Rhino.Geometry.Interval(System.Math.Min(0, dy), System.Math.Max(0, dy)),
                new Rhino.Geometry.Interval(System.Math.Min(0, height), System.Math.Max(0, height)));
        }
    }
}
