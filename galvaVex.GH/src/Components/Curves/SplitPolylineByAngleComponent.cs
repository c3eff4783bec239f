/*
 * Cuts a polyline curve into pieces at each vertex where its direction turns by more than a
 * threshold angle, and outputs the pieces and the cut points. Solve checks that the input is a
 * polyline and simplifies it. A closed polyline is first rotated so that its seam sits on a
 * corner. Each pair of consecutive segments is then tested with IsCorner, each corner is mapped to
 * a vertex index, and the vertex list is sliced between successive cuts, so neighbouring pieces
 * share their cut vertex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace galvaVex.GH.Components.Curves;

public class SplitPolylineByAngleComponent : GadgetComponent
{
    public SplitPolylineByAngleComponent() : base("Split Polyline by Angle", "SplitPolyline",
        "Split a polyline at the vertices where it turns more than the given angle",
        "galvaVex", "Curve") { }

    public override Guid ComponentGuid => new Guid("afa3a001-17a5-46f9-8eaf-aa1cf1eb24ee");

    protected override System.Drawing.Bitmap Icon => Res.Icon("icon__Polyline_Split_by_Angle");

    public override GH_Exposure Exposure => GH_Exposure.primary;

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
        pManager.AddCurveParameter("polyline", "p", "Polyline to split", GH_ParamAccess.item);
        pManager.AddNumberParameter("degree", "deg", "Turning angle in degrees; vertices above it become cuts", GH_ParamAccess.item, 45.0);
        pManager[1].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
        pManager.AddCurveParameter("polyline", "ps", "Split pieces", GH_ParamAccess.list);
        pManager.AddPointParameter("points", "s", "Vertices the polyline was cut at", GH_ParamAccess.list);
    }

    protected override void Solve(IGH_DataAccess DA)
    {
        Curve? curve = null;
        double degTolerance = 45.0;

        if (!DA.GetData(0, ref curve) || curve is null) return;
        DA.GetData(1, ref degTolerance);

        if (!curve.IsPolyline())
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input curve is not a polyline.");
            return;
        }

        // Simplify returns null when it cannot simplify, so in that case the original curve is
        // used.
        var simplified = curve.Simplify(CurveSimplifyOptions.All, GL.Tolerance, GL.AngleTolerance) ?? curve;

        if (!simplified.TryGetPolyline(out Polyline pline) || pline.Count < 2)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Could not read the polyline vertices.");
            return;
        }

        // Only interior joints are tested below, so a seam on a straight stretch would leave one
        // run split into a first and a last piece; moving the seam onto a corner avoids that.
        if (pline.IsClosed) pline = ReseamAtFirstCorner(pline, degTolerance);

        var vertices = new List<Point3d>(pline);
        var segments = pline.GetSegments();
        if (segments == null || segments.Length == 0) return;

        var splitIndices = new List<int>(); 
        var splitPts = new List<Point3d>();

        // Only pairs i and i+1 are compared, so the closing joint from the last segment back to
        // the first is never tested here.
        for (int i = 0; i < segments.Length - 1; i++)
        {
            if (!IsCorner(segments[i], segments[i + 1], degTolerance)) continue;
            var pt = segments[i].To; 
            // ClosestIndex maps the corner point back to its position in vertices, which is where
            // the cut is taken.
            splitIndices.Add(pline.ClosestIndex(pt));
            splitPts.Add(pt);
        }

        var results = new List<PolylineCurve>();
        int startIdx = 0;
        foreach (var splitIdx in splitIndices)
        {
            // Indices that do not move past the previous cut, or fall out of range, are skipped,
            // so no empty or backward range is sliced. For example, 6 vertices with cuts at 2 and
            // 4 give ranges 0–2 and 2–4, and then a tail of 4–5.
            if (splitIdx <= startIdx || splitIdx >= vertices.Count) continue;
            results.Add(new PolylineCurve(vertices.GetRange(startIdx, splitIdx - startIdx + 1)));
            startIdx = splitIdx;
        }

        // The tail is added only when it holds at least two vertices, that is, when the last cut
        // is not on the final vertex.
        if (vertices.Count - startIdx >= 2)
            results.Add(new PolylineCurve(vertices.GetRange(startIdx, vertices.Count - startIdx)));

        DA.SetDataList(0, results);
        DA.SetDataList(1, splitPts);
    }

    /// <summary>
    /// Compares the directions of the two segments, so a straight continuation gives 0 degrees and
    /// a right-angle turn gives 90, which is a corner at the default of 45. A zero-length segment
    /// never counts as a corner.
    /// </summary>
    private static bool IsCorner(Line l0, Line l1, double d_deg)
    {
        var v0 = l0.Direction; var v1 = l1.Direction;
        if (v0.IsZero || v1.IsZero) return false;
        return Vector3d.VectorAngle(v0, v1) * 180.0 / Math.PI > d_deg;
    }

    /// <summary>
    /// Rotates a closed polyline so its first vertex lies on a corner (turn angle above the
    /// tolerance). The result is still a closed polyline evaluating the same shape.
    /// </summary>
    private static Polyline ReseamAtFirstCorner(Polyline pline, double d_deg)
    {
        var segs = pline.GetSegments();
        // With fewer than two segments there is no joint to test.
        if (segs == null || segs.Length < 2) return pline;

        if (IsCorner(segs[segs.Length - 1], segs[0], d_deg)) return pline; // already seamed at a corner

        int cornerIndex = -1;
        for (int i = 0; i < segs.Length - 1; i++)
        {
            if (!IsCorner(segs[i], segs[i + 1], d_deg)) continue;
            cornerIndex = pline.ClosestIndex(segs[i].To);
            break;
        }
        // -1 means no interior corner was found, and 0 would keep the same order, so in both cases
        // the input is returned.
        if (cornerIndex <= 0) return pline;

        // n counts the distinct vertices, because the last entry repeats the first. For example, 5
        // entries (4 distinct) with the corner at 2 give the order 2, 3, 0, 1, and then 2 again to
        // close.
        int n = pline.Count - 1;
        var reseamed = new Polyline();
        for (int k = 0; k < n; k++) reseamed.Add(pline[(cornerIndex + k) % n]);
        reseamed.Add(reseamed[0]);
        return reseamed;
    }
}
