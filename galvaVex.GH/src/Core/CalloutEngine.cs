/*
 * Places numbered callouts for a set of meshes as seen from a Rhino viewport camera, and returns
 * marker curves, leader lines, number labels and optional guide curves. Run checks the options and
 * reads the camera frame, then rotates a copy of that frame by PlaneAngle. Sort orders the part
 * centres along a chosen guide, and CandidateVectors builds four mirrored banks of offset
 * positions. Search walks the parts in sorted order and tries its bank's offsets until the frame
 * and leader clear everything placed before. Draw and Finish turn the placements into curves and
 * text, and AddReferenceCurves adds the guide and axis drawings. Every per-part list in Result is
 * filled in the same sorted order, so index i in one list matches index i in the others.
 */
using Rhino;
using Rhino.Collections;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using System.Linq;

namespace galvaVex.GH.Core
{
    /// <summary>
    /// Stateless apart from the two constants below; each Run call builds its own working lists, so
    /// calls do not share results.
    /// </summary>
    public static class CalloutEngine
    {
        /// <summary>
        /// Picks how many of the four candidate banks parts may draw from; Region maps each part's
        /// quadrant to a bank index.
        /// </summary>
        public enum Spread { FourWay, TwoWay, OneWay }
        public enum Shape { Circle, Rectangle }

        /// <summary>
        /// Arrowhead size as a fraction of the content box's plan diagonal; a diagonal of 500 gives
        /// barbs 10 long.
        /// </summary>
        const double ARROW_SCALE = 0.02;
        /// <summary>
        /// Indexed by Options.FontWeight; Finish clamps the index and then replaces 0 and any
        /// out-of-range value with Normal, so only 1..9 select an entry here.
        /// </summary>
        static readonly Rhino.DocObjects.Font.FontWeight[] WEIGHTS =
        {
            Rhino.DocObjects.Font.FontWeight.Unset,      Rhino.DocObjects.Font.FontWeight.Thin,       Rhino.DocObjects.Font.FontWeight.Ultralight,
            Rhino.DocObjects.Font.FontWeight.Light,      Rhino.DocObjects.Font.FontWeight.Normal,     Rhino.DocObjects.Font.FontWeight.Medium,
            Rhino.DocObjects.Font.FontWeight.Semibold,   Rhino.DocObjects.Font.FontWeight.Bold,       Rhino.DocObjects.Font.FontWeight.Ultrabold,
            Rhino.DocObjects.Font.FontWeight.Heavy
        };

        /// <summary>
        /// Input settings for Run; distances are in model units and angles in degrees.
        /// </summary>
        public class Options
        {
            public List<Mesh> Meshes = new List<Mesh>();
            public string View = "";          // viewport name; empty = active viewport
            public string SortType = "X";     // X | Y | XY | Radial | Spiral | Zigzag
            /// <summary>
            /// Grid spacing of the Spiral and Zigzag guides; Run rejects zero or negative values.
            /// </summary>
            public double GuideSpace = 10.0;
            public Spread NumDir = Spread.FourWay;
            /// <summary>
            /// Callout width and circle diameter; the search frame width and the leader trimming
            /// radius are also taken from it.
            /// </summary>
            public double W = 20.0;
            /// <summary>
            /// Rectangle height only; circular callouts use W for both sides of the search frame.
            /// </summary>
            public double H = 20.0;
            /// <summary>
            /// Radius of the first candidate arc around each part.
            /// </summary>
            public double Dist = 30.0;
            /// <summary>
            /// Direction, measured from the plane X axis, that the middle of the first candidate
            /// bank points to.
            /// </summary>
            public double Angle = 45.0;
            /// <summary>
            /// Sweep of each candidate arc, centred on Angle.
            /// </summary>
            public double AngleRange = 90.0;
            /// <summary>
            /// Number of candidate arcs; values below 1 are treated as 1.
            /// </summary>
            public int MaxStep = 5;
            /// <summary>
            /// Rotation of the camera frame about its normal; sorting and candidate directions use
            /// the rotated frame, while the callouts stay aligned to the camera frame.
            /// </summary>
            public double PlaneAngle = 0.0;
            public Shape CalloutType = Shape.Circle;
            public string Font = "Arial";
            public int FontWeight = 4;        // 1..9 Thin .. Heavy, anything else Normal
            public double TextHeight = 5.0;
            public bool SortCrv = false;
            public bool PlaneAxis = false;
            /// <summary>
            /// Distance that callouts, their planes and the leader ends are moved along the plane
            /// normal in Finish.
            /// </summary>
            public double PlaneShift = 0.0;
            /// <summary>
            /// Offset applied to each callout curve in Finish; values within
            /// RhinoMath.ZeroTolerance of zero skip the offset.
            /// </summary>
            public double CalloutOffset = 0.0;
        }

        /// <summary>
        /// Output of Run; when Message is set, Run returned before filling the per-part lists.
        /// </summary>
        public class Result
        {
            public string Message;                                                 // non-null = abort
            public List<TextEntity> Texts = new List<TextEntity>();
            /// <summary>
            /// One-based numbers in sorted order; they become the label text.
            /// </summary>
            public List<int> SNs = new List<int>();
            public List<Curve> Callouts = new List<Curve>();
            public List<Curve> Lines = new List<Curve>();
            public List<Plane> Planes = new List<Plane>();
            /// <summary>
            /// True where no candidate cleared the collision tests and the first candidate was used
            /// anyway.
            /// </summary>
            public List<bool> NotFound = new List<bool>();
            public Plane PlaneTop = Plane.Unset;
            /// <summary>
            /// Sort guide curve followed by its arrowhead; filled only when Options.SortCrv is set.
            /// </summary>
            public List<Curve> SortRef = new List<Curve>();
            /// <summary>
            /// Plane X axis line and its arrowhead; AxisY holds the same pair turned 90 degrees.
            /// </summary>
            public List<Curve> AxisX = new List<Curve>();
            public List<Curve> AxisY = new List<Curve>();
        }

        /// <summary>
        /// Finds the view whose viewport name matches s_view, ignoring case, and otherwise keeps
        /// the active view. It returns that viewport's camera frame. Without an active document,
        /// plane stays WorldXY and the result is false.
        /// </summary>
        public static bool TryCameraPlane(string s_view, out Plane plane)
        {
            plane = Plane.WorldXY;

            RhinoDoc doc = RhinoDoc.ActiveDoc;
            if (doc == null) return false;
            RhinoView rhinoView = doc.Views.ActiveView;

            // A name that matches no viewport is not an error; the active view is used instead.
            if (!string.IsNullOrWhiteSpace(s_view))
            {
                foreach (RhinoView view in doc.Views)
                {
                    if (string.Equals(view.ActiveViewport.Name, s_view, StringComparison.OrdinalIgnoreCase))
                    {
                        rhinoView = view;
                        break;
                    }
                }
            }

            return rhinoView != null && rhinoView.ActiveViewport.GetCameraFrame(out plane);
        }

        /// <summary>
        /// Per-part data in sorted order: Points, Meshes and Regions share indices.
        /// </summary>
        sealed class Sorted
        {
            public List<Point3d> Points = new List<Point3d>();
            public List<Mesh> Meshes = new List<Mesh>();                           // re-ordered, flattened onto the sort plane
            public List<int> Regions = new List<int>();
            public Curve SortCurve;
            public Point3d TopCenter;
            public Box BoxAll;
        }

        /// <summary>
        /// Computes a centre for each mesh and collects camera-aligned boxes of the meshes and of
        /// the centres. It moves plane.Origin to the mean centre, and because the plane is passed
        /// by ref the caller sees this origin. It then ranks the centres by a key chosen from the
        /// sort mode and builds the matching guide curve.
        /// </summary>
        static Sorted Sort(List<Mesh> v_meshes, ref Plane plane, string s_sortType, double d_step, Spread e_dir)
        {
            Sorted result = new Sorted();
            Vector3d axis = plane.ZAxis;

            Transform toView = Transform.ChangeBasis(Plane.WorldXY, plane);        // world -> view coordinates
            Transform toWorld = Transform.ChangeBasis(plane, Plane.WorldXY);        // view coordinates -> world

            BoundingBox boundingBox = BoundingBox.Empty;
            BoundingBox boundingBoxCenter = BoundingBox.Empty;
            List<Point3d> centers = new List<Point3d>();

            foreach (Mesh mesh in v_meshes)
            {
                // The area and first moments are enough for the centroid; a null result falls back
                // to the world-aligned bounding box centre.
                AreaMassProperties massProperties = AreaMassProperties.Compute(mesh, true, true, false, false);
                Point3d center = massProperties != null ? massProperties.Centroid : mesh.GetBoundingBox(true).Center;
                // Boxes are taken in view coordinates so the union stays aligned to the camera
                // frame and does not grow with world-axis rotation.
                BoundingBox bbView = mesh.GetBoundingBox(toView);
                boundingBox.Union(bbView);
                // Tracks the extent of the raw centroids, before they are pushed onto the box face
                // below.
                boundingBoxCenter.Union(new Point(center).GetBoundingBox(toView));

                // The centroid may not sit on the object.  Push it along the view axis
                // to where that axis leaves the object's box.
                Box viewBox = new Box(bbView);
                viewBox.Transform(toWorld);
                Line ray = new Line(center, center + axis);
                Interval hitDomain;
                // Fixed tolerance of 0.01; with no hit the centroid is kept. T1 is the far end of
                // the hit interval along the axis, so the point lands on the box face on the ZAxis
                // side.
                if (Intersection.LineBox(ray, viewBox, 0.01, out hitDomain))
                    center = ray.PointAt(hitDomain.T1);

                centers.Add(center);
            }

            // Reached only with no meshes; the caller then sees no points and aborts.
            if (centers.Count == 0)
                return result;

            Box boxAll = new Box(boundingBox);
            boxAll.Transform(toWorld);
            result.BoxAll = boxAll;
            // Box corners 0..3 form the bottom face and 4..7 the top face, so 4 and 6 are opposite
            // corners of the top face.
            Point3d[] corners = boxAll.GetCorners();
            // Centre of the top face of the content box.
            result.TopCenter = (corners[4] + corners[6]) / 2.0;
            Box boxCenter = new Box(boundingBoxCenter);
            boxCenter.Transform(toWorld);
            Point3d[] cornersCenter = boxCenter.GetCorners();

            Point3d centerAll = Point3d.Origin;
            foreach (Point3d center in centers) centerAll += center;
            // The origin moves before the extents are measured, so the min and max parameters
            // below are relative to the mean centre and usually straddle zero.
            plane.Origin = centerAll / centers.Count;                              // mean of the centres

            // Extent of the object centres along the plane axes.
            plane.ClosestParameter(cornersCenter[0], out double xMinCenter, out double yMinCenter);
            // Corners 0 and 2 are opposite corners of the centre box, giving the smallest and
            // largest X and Y parameters.
            plane.ClosestParameter(cornersCenter[2], out double xMaxCenter, out double yMaxCenter);

            // Built after the origin update, so the guide curves are laid out around the mean
            // centre.
            Transform planeToWorld = Transform.ChangeBasis(plane, Plane.WorldXY);    // for the sort curve

            int count = centers.Count;
            double[] x = new double[count];
            double[] y = new double[count];
            double[] angle = new double[count];
            int[] region = new int[count];

            for (int i = 0; i < count; i++)
            {
                plane.ClosestParameter(centers[i], out double px, out double py);
                x[i] = px;
                y[i] = py;
                // The signed angle in the XY plane runs from 0 to 360 degrees counterclockwise
                // from +X; for example (0, 1) gives 90 and (0, -1) gives 270.
                angle[i] = RhinoMath.ToDegrees(Vector3d.VectorAngle(Vector3d.XAxis, new Vector3d(px, py, 0.0), Plane.WorldXY));

                // quadrant of the centre: 0 = +X+Y, 1 = -X+Y, 2 = -X-Y, 3 = the rest
                if      (px > 0.0 && py > 0.0) region[i] = 0;
                else if (px < 0.0 && py > 0.0) region[i] = 1;
                else if (px < 0.0 && py < 0.0) region[i] = 2;
                else                           region[i] = 3;
            }

            // A null mode sorts by X, and any unrecognised string falls through to the X branch.
            string mode = (s_sortType ?? "X").Trim();
            double[] key;

            if (mode.Equals("Y", StringComparison.OrdinalIgnoreCase))
            {
                key = y;
                // The guide spans the combined range of both axes; with xMin -40, yMin -10, xMax
                // 40 and yMax 10, it runs from y = -40 to y = 40 on the plane Y axis.
                result.SortCurve = AxisLine(0.0, Math.Min(xMinCenter, yMinCenter), 0.0, Math.Max(xMaxCenter, yMaxCenter), planeToWorld);
            }
            else if (mode.Equals("XY", StringComparison.OrdinalIgnoreCase))
            {
                key = new double[count];
                // The key x + y ranks along the diagonal; parts with equal sums keep their input
                // order because OrderBy is stable.
                for (int i = 0; i < count; i++) key[i] = x[i] + y[i];
                result.SortCurve = AxisLine(Math.Min(xMinCenter, yMinCenter), Math.Min(xMinCenter, yMinCenter),
                                Math.Max(xMaxCenter, yMaxCenter), Math.Max(xMaxCenter, yMaxCenter), planeToWorld);
            }
            else if (mode.Equals("Radial", StringComparison.OrdinalIgnoreCase))
            {
                key = angle;
                // The arc starts on +X and turns counterclockwise through 330 degrees, the same
                // direction the angle key grows in.
                Arc radial = new Arc(Plane.WorldXY, Math.Abs(Math.Min(xMinCenter, yMinCenter)), RhinoMath.ToRadians(330.0));
                ArcCurve arcCurve = new ArcCurve(radial);
                arcCurve.Transform(planeToWorld);
                result.SortCurve = arcCurve;
            }
            else if (mode.Equals("Spiral", StringComparison.OrdinalIgnoreCase) || mode.Equals("Zigzag", StringComparison.OrdinalIgnoreCase))
            {
                // Each centre is projected onto the plane and ranked by the guide parameter of its
                // closest point. A polyline curve's parameter grows along its path, so the key
                // follows the route. A failed closest-point search gives key 0 and puts that part
                // first.
                result.SortCurve = GuideCurve(xMinCenter, yMinCenter, xMaxCenter, yMaxCenter, d_step, planeToWorld, mode.Equals("Spiral", StringComparison.OrdinalIgnoreCase));
                key = new double[count];
                for (int i = 0; i < count; i++)
                {
                    Point3d probe = plane.ClosestPoint(centers[i]);
                    key[i] = result.SortCurve.ClosestPoint(probe, out double t) ? t : 0.0;
                }
            }
            else  // default is "X" sort
            {
                key = x;
                result.SortCurve = AxisLine(Math.Min(xMinCenter, yMinCenter), 0.0, Math.Max(xMaxCenter, yMaxCenter), 0.0, planeToWorld);
            }

            // Stable ordering: ties keep the order of the input meshes.
            List<int> order = Enumerable.Range(0, count).OrderBy(i => key[i]).ToList();
            Transform toPlane = Transform.PlanarProjection(plane);
            foreach (int i in order)
            {
                result.Points.Add(centers[i]);
                result.Regions.Add(Region(region[i], e_dir));
                // Duplicates are flattened, so the caller's meshes are left unchanged.
                Mesh flattened = v_meshes[i].DuplicateMesh();
                flattened.Transform(toPlane);
                result.Meshes.Add(flattened);
            }

            return result;
        }

        /// <summary>
        /// Maps a quadrant 0..3 to a candidate bank. FourWay uses the quadrant directly. TwoWay
        /// sends the two +Y quadrants to bank 0 and the rest to bank 2, the bank mirrored through
        /// both axes. OneWay puts every part on bank 0.
        /// </summary>
        static int Region(int n_region, Spread e_dir)
        {
            switch (e_dir)
            {
                case Spread.FourWay: return n_region;          // 0..3
                case Spread.TwoWay:  return (n_region == 0 || n_region == 1) ? 0 : 2;
                default:             return 0;                 // OneWay
            }
        }

        // ------------------------------------------------------------------
        // Sort guide curves.
        // ------------------------------------------------------------------

        static Curve AxisLine(double x0, double y0, double x1, double y1, Transform toWorld)
        {
            // Coordinates are in the plane's own X and Y with z = 0; toWorld carries the line into
            // model space.
            LineCurve curve = new LineCurve(new Line(new Point3d(x0, y0, 0.0), new Point3d(x1, y1, 0.0)));
            curve.Transform(toWorld);
            return curve;
        }

        /// <summary>
        /// Lays a grid over the rectangle x0..x1 by y0..y1 in plane coordinates and joins its
        /// points in the order GridSort returns. Cell counts are rounded from the span divided by
        /// d_step, with at least one cell. For a span of 80 and a step of 10 there are 8 cells and
        /// 9 columns. For a span of 3 the rounded count of 0 becomes 1, so one cell is 3 wide.
        /// </summary>
        static Curve GuideCurve(double x0, double y0, double x1, double y1, double d_step, Transform toWorld, bool b_spiral)
        {
            int nx = (int)Math.Round((x1 - x0) / d_step);
            int ny = (int)Math.Round((y1 - y0) / d_step);
            if (nx == 0) nx = 1;
            if (ny == 0) ny = 1;
            nx = Math.Abs(nx);
            ny = Math.Abs(ny);

            // The span is divided by the positive count, so dx keeps the span's sign and a
            // reversed span walks the grid backwards.
            double dx = (x1 - x0) / nx;
            double dy = (y1 - y0) / ny;

            List<Point3d> points = new List<Point3d>();
            List<List<int>> rows = new List<List<int>>();
            int id = 0;

            for (int r = 0; r <= ny; r++)
            {
                List<int> row = new List<int>();
                for (int c = 0; c <= nx; c++)
                {
                    // Ids run row by row, so the id of row r and column c is r * (nx + 1) + c, the
                    // same as the index into points.
                    row.Add(id++);
                    Point3d pt = new Point3d(x0 + c * dx, y0 + r * dy, 0.0);
                    pt.Transform(toWorld);
                    points.Add(pt);
                }
                rows.Add(row);
            }

            List<int> order = b_spiral ? GridSort.RectSpiral(rows) : GridSort.HorizontalZigzag(rows);
            Polyline polyline = new Polyline();
            foreach (int index in order)
                polyline.Add(points[index]);

            return polyline.ToPolylineCurve();
        }

        // ------------------------------------------------------------------
        // Candidate callout positions.
        // Arcs around the object, offset outwards at the step d_D and divided
        // at half that spacing, nearest to the arc middle first.
        // All four quadrants are returned so the later collision search can
        // start on whichever side is free.
        // d_tol is an absolute distance tolerance (callers pass GL.Tolerance).
        // ------------------------------------------------------------------

        static List<Point3d> CandidateVectors(double d_D, double d_angle, double d_angleRange, double d_dist, int n_maxStep, double d_tol, out int n_perQuadrant)
        {
            // Points on every arc are spaced about half the callout size apart; W = 20 gives a
            // spacing of 10.
            double minSpacing = d_D * 0.5;

            Arc seed = new Arc(Plane.WorldXY, d_dist, RhinoMath.ToRadians(d_angleRange));
            // The arc first spans 0..d_angleRange from +X and is then turned so its middle lies at
            // d_angle; with Angle 45 and a range of 90 the turn is 0 and the arc covers 0..90
            // degrees.
            seed.Transform(Transform.Rotation(RhinoMath.ToRadians(-d_angleRange / 2.0 + d_angle), Point3d.Origin));

            List<Curve> arcs = new List<Curve>();
            // Arc k is the seed offset by k times d_D. A failed offset is dropped, so fewer arcs
            // than n_maxStep can result.
            for (int step = 0; step < Math.Max(1, n_maxStep); step++)
            {
                ArcCurve arc = new ArcCurve(seed);
                if (step == 0)
                    arcs.Add(arc);
                else
                {
                    Curve[] offset = arc.Offset(Plane.WorldXY, step * d_D, d_tol, CurveOffsetCornerStyle.None);
                    if (offset != null && offset.Length > 0 && offset[0] != null)
                        arcs.Add(offset[0]);
                }
            }

            List<Point3d> first = new List<Point3d>();
            foreach (Curve arc in arcs)
            {
                // A spacing of zero or below yields no points, n_perQuadrant becomes 0, and Run
                // aborts; this happens for rectangles with H <= 0.
                if (minSpacing <= RhinoMath.ZeroTolerance) continue;
                // A radius of 30 over 90 degrees is 47.1 long; divided by a spacing of 10 that
                // rounds to 5 segments, which gives 6 points including both ends.
                int divisionCount = (int)Math.Round(arc.GetLength() / minSpacing);
                if (divisionCount < 1) divisionCount = 1;
                double[] parameters = arc.DivideByCount(divisionCount, true);
                if (parameters != null)
                {
                    Point3d mid = arc.PointAtMid;
                    // Within each arc the points nearest the arc middle come first, and arcs stay
                    // in step order, so near, central positions are tried before far or edge ones.
                    first.AddRange(parameters.Select(t => arc.PointAt(t)).OrderBy(p => p.DistanceTo(mid)));
                }
            }

            n_perQuadrant = first.Count;
            if (n_perQuadrant == 0) return first;

            Transform mirrorYZ = Transform.Mirror(Plane.WorldYZ);
            Transform mirrorZX = Transform.Mirror(Plane.WorldZX);

            List<Point3d> result = new List<Point3d>(first);
            // Each lambda transforms its own copy of the Point3d struct, so first is unchanged.
            // Banks follow in this order: original, X negated, both negated, Y negated. (20, 10)
            // becomes (-20, 10), (-20, -10) and (20, -10).
            result.AddRange(first.Select(p => { p.Transform(mirrorYZ); return p; }));
            result.AddRange(first.Select(p => { p.Transform(mirrorYZ); p.Transform(mirrorZX); return p; }));
            result.AddRange(first.Select(p => { p.Transform(mirrorZX); return p; }));
            return result;
        }

        // ------------------------------------------------------------------
        // Probe points of a frame with half-size mx, my, centred on the origin.
        // ------------------------------------------------------------------

        static void FillProbePoints(Point3dList pts, double mx, double my)
        {
            // corners
            pts.Add(-mx, -my, 0.0);   //  (1)
            // These 17 points are the only part of a frame tested against meshes in HitsMesh; the
            // outline itself is checked only against leaders through curve intersections.
            pts.Add(mx, -my, 0.0);    //  (2)
            pts.Add(mx, my, 0.0);     //  (3)
            pts.Add(-mx, my, 0.0);    //  (4)
            // side midpoints
            pts.Add(mx, 0.0, 0.0);    //  (5)
            pts.Add(-mx, 0.0, 0.0);   //  (6)
            pts.Add(0.0, my, 0.0);    //  (7)
            pts.Add(0.0, -my, 0.0);   //  (8)
            // centre
            pts.Add(0.0, 0.0, 0.0);   //  (9)
            // quarter points along the sides
            pts.Add(mx, my / 2.0, 0.0);   //  (10)
            pts.Add(mx / 2.0, my, 0.0);   //  (11)
            pts.Add(-mx / 2.0, my, 0.0);  //  (12)
            pts.Add(-mx, my / 2.0, 0.0);  //  (13)
            pts.Add(-mx, -my / 2.0, 0.0); //  (14)
            pts.Add(-mx / 2.0, -my, 0.0); //  (15)
            pts.Add(mx / 2.0, -my, 0.0);  //  (16)
            pts.Add(mx, -my / 2.0, 0.0);  //  (17)
        }

        // ------------------------------------------------------------------
        // The labelling loop: each part tries the candidate positions of its
        // region until neither its frame nor its leader runs into anything
        // placed so far.
        // ------------------------------------------------------------------

        sealed class Placement
        {
            /// <summary>
            /// Frame centres per part, already lifted back to each part's depth.
            /// </summary>
            public List<Point3d> Points = new List<Point3d>();
            public List<Mesh> Frames = new List<Mesh>();
            public List<bool> NotFound = new List<bool>();    // best-effort placement flags
        }

        /// <summary>
        /// Places one frame per sorted part. plane0 is the camera frame and plane its rotated copy.
        /// Both get the same origin and, since the rotation is about the frame's own normal, the
        /// same normal, so every frame, leader and flattened mesh lies in one common plane where
        /// curve intersections are meaningful. Candidate offsets follow the rotated axes, and
        /// frames keep the camera orientation.
        /// </summary>
        static Placement Search(List<Point3d> v_pts, List<Mesh> v_meshes, double d_mx, double d_my,
                        Plane plane0, Plane plane, List<int> v_region, List<Point3d> v_vectors, int n_perQuadrant, double d_tol)
        {
            Placement result = new Placement();
            plane0.Origin = plane.Origin;

            List<List<Point3d>> vectors = new List<List<Point3d>>();
            // Splits the flat candidate list into banks of n_perQuadrant in the order
            // CandidateVectors produced them.
            for (int take = 0; take + n_perQuadrant <= v_vectors.Count; take += n_perQuadrant)
                vectors.Add(v_vectors.GetRange(take, n_perQuadrant));
            if (vectors.Count == 0) return result;

            Vector3d axis = plane.ZAxis;
            // Maps the XY candidate points into the rotated plane; subtracting the plane origin
            // below turns each into an in-plane offset vector.
            Transform toPlane = Transform.PlaneToPlane(Plane.WorldXY, plane);
            Transform toPlane0 = Transform.PlaneToPlane(Plane.WorldXY, plane0);
            Transform flatten = Transform.PlanarProjection(plane);

            // All flattened parts are merged into one mesh, and each accepted frame mesh is
            // appended to the list, so later probes collide with parts and with earlier frames.
            Mesh placed0 = new Mesh();
            placed0.Append(v_meshes);
            List<Mesh> placedMeshes = new List<Mesh> { placed0 };
            List<Curve> placedFrames = new List<Curve>();
            List<Curve> placedLines = new List<Curve>();

            double halfW = d_mx / 2.0;
            double halfH = d_my / 2.0;
            Point3d planeOrigin = plane.Origin;

            Point3dList frame = new Point3dList();

            for (int i = 0; i < v_pts.Count; i++)
            {
                Point3d position = v_pts[i];
                // A region beyond the last bank is clamped to it.
                List<Point3d> bank = vectors[System.Math.Min(v_region[i], vectors.Count - 1)];

                Mesh frameMesh = RectMesh(halfW, halfH);
                Curve frameCurve = RectCurve(halfW, halfH);
                frame.Clear();
                FillProbePoints(frame, halfW, halfH);

                // The frame is built around the world origin and carried to plane0, so it starts
                // centred on the shared origin.
                frameMesh.Transform(toPlane0);
                frameCurve.Transform(toPlane0);
                frame.Transform(toPlane0);

                Point3d objPoint = plane.ClosestPoint(position);
                // The offset from the plane to the part centre along the normal; it is added back
                // to the output position so callouts sit at the part's depth.
                Vector3d lift = position - objPoint;

                Move(frameMesh, frameCurve, frame, objPoint - planeOrigin);

                Point3d frameCenter = objPoint;
                Curve calloutLine = null;
                bool notFound = false;

                // Runs one step past the bank so the final pass is the fallback; the bank is never
                // empty because Run aborts when n_perQuadrant is 0.
                for (int j = 0; j <= bank.Count; j++)
                {
                    if (j == bank.Count)
                    {
                        // nothing fit: fall back to the first candidate and flag it
                        Vector3d outsideMove = Transformed(bank[0], toPlane) - planeOrigin;
                        // The frame is back at objPoint here, since each failed try undoes its own
                        // move.
                        frameCenter = objPoint + outsideMove;
                        calloutLine = new LineCurve(objPoint, frameCenter);
                        Move(frameMesh, frameCurve, frame, outsideMove);
                        notFound = true;
                        break;
                    }

                    Vector3d vector = Transformed(bank[j], toPlane) - planeOrigin;
                    frameCenter = objPoint + vector;
                    Move(frameMesh, frameCurve, frame, vector);

                    // The leader starts at objPoint and ends at the trial frame centre, flattened
                    // onto the plane like the other placed curves.
                    Polyline candidate = new Polyline();
                    candidate.Add(objPoint);
                    candidate.Add(frameCenter);
                    candidate.Transform(flatten);
                    calloutLine = candidate.ToPolylineCurve();

                    // The candidate is accepted only if no probe point projects onto a part or an
                    // earlier frame, the leader crosses no earlier leader or frame outline, and
                    // the frame outline crosses no earlier leader.
                    if (!HitsMesh(placedMeshes, frame, axis, d_tol) &&
                        !CrossesAny(calloutLine, placedLines, d_tol) &&
                        !CrossesAny(calloutLine, placedFrames, d_tol) &&
                        !CrossesAny(frameCurve, placedLines, d_tol))
                        break;

                    // Undoes this try's move so the next candidate is measured from objPoint
                    // again.
                    Move(frameMesh, frameCurve, frame, -vector);
                }

                result.NotFound.Add(notFound);
                result.Points.Add(frameCenter + lift);

                placedFrames.Add(frameCurve);
                placedMeshes.Add(frameMesh);
                placedLines.Add(calloutLine);

                frameMesh.Translate(lift);
                result.Frames.Add(frameMesh);
            }

            return result;
        }

        /// <summary>
        /// The struct parameter is a copy, so the caller's point is left unchanged.
        /// </summary>
        static Point3d Transformed(Point3d pt, Transform xf) { pt.Transform(xf); return pt; }

        /// <summary>
        /// Keeps the three forms of one frame together; moving only some of them would let the
        /// probe points drift away from the outline they test.
        /// </summary>
        static void Move(Mesh mesh, Curve crv, Point3dList pts, Vector3d vec)
        {
            mesh.Translate(vec);
            crv.Translate(vec);
            pts.Transform(Transform.Translation(vec));
        }

        /// <summary>
        /// One quad; vertices 0 and 2 are opposite corners, and Draw relies on this to rebuild the
        /// rectangle.
        /// </summary>
        static Mesh RectMesh(double mx, double my)
        {
            Mesh mesh = new Mesh();
            mesh.Vertices.Add(-mx, -my, 0.0);
            mesh.Vertices.Add(mx, -my, 0.0);
            mesh.Vertices.Add(mx, my, 0.0);
            mesh.Vertices.Add(-mx, my, 0.0);
            mesh.Faces.AddFace(0, 1, 2, 3);
            return mesh;
        }

        /// <summary>
        /// The first point is repeated at the end so the outline is closed.
        /// </summary>
        static Curve RectCurve(double mx, double my)
        {
            Polyline rect = new Polyline();
            rect.Add(new Point3d(-mx, -my, 0.0));
            rect.Add(new Point3d(mx, -my, 0.0));
            rect.Add(new Point3d(mx, my, 0.0));
            rect.Add(new Point3d(-mx, my, 0.0));
            rect.Add(new Point3d(-mx, -my, 0.0));
            return rect.ToPolylineCurve();
        }

        // "does this placement run into geometry already placed?"
        // Any probe point that projects onto a placed mesh along the view axis counts as a hit.
        static bool HitsMesh(List<Mesh> v_meshes, Point3dList v_pts, Vector3d direction, double d_tol)
        {
            // Any probe point that lands on a mesh along the direction counts as a hit.
            try
            {
                Point3d[] hits = Intersection.ProjectPointsToMeshes(v_meshes, v_pts, direction, d_tol);
                return hits != null && hits.Length > 0;
            }
            catch { return true; }
        }

        /// <summary>
        /// A null curve never crosses. Null entries in the list are skipped. Any intersection
        /// event, including a touch or an overlap within d_tol, counts as a crossing.
        /// </summary>
        static bool CrossesAny(Curve crv, List<Curve> v_others, double d_tol)
        {
            if (crv == null) return false;
            foreach (Curve other in v_others)
            {
                if (other == null) continue;
                CurveIntersections events = Intersection.CurveCurve(crv, other, d_tol, d_tol);
                if (events != null && events.Count > 0) return true;
            }
            return false;
        }

        // ------------------------------------------------------------------
        // Draw: one callout marker, one leader line, one number per part.
        // ------------------------------------------------------------------

        static void Draw(Placement placement, List<Point3d> v_objPts, Plane plane,
                         Shape e_shape, double d_w, Result res)
        {
            // Used as the circle radius and as the leader trimming distance for both shapes.
            double radius = d_w / 2.0;

            for (int i = 0; i < placement.Points.Count; i++)
            {
                Point3d position = placement.Points[i];
                Point3d target = v_objPts[i];

                // Each callout plane keeps the camera orientation with its origin moved to the
                // callout centre; plane is a struct copy, so changing it here affects only the
                // local copy.
                plane.Origin = position;
                res.Planes.Add(plane);

                Curve callout;
                if (e_shape == Shape.Circle)
                    callout = new Circle(plane, radius).ToNurbsCurve();
                else
                {
                    MeshVertexList corners = placement.Frames[i].Vertices;
                    // Rectangle3d takes opposite corners, here frame vertices 0 and 2.
                    callout = new Rectangle3d(plane, corners[0], corners[2]).ToPolyline().ToPolylineCurve();
                }

                // The leader runs from the object towards the callout and
                // stops half the callout width short of its centre.
                Vector3d toObject = position - target;
                // A leader from a part 40 away with W = 20 is 30 long, so it ends 10 short of the
                // centre, on the circle.
                double length = toObject.Length - radius;
                toObject.Unitize();

                res.Callouts.Add(callout);
                res.Lines.Add(new LineCurve(target, target + toObject * length));
                res.SNs.Add(i + 1);
            }
        }

        // ------------------------------------------------------------------
        // Entry point: sort, build candidates, search, draw, finish.
        // ------------------------------------------------------------------

        public static Result Run(Options opt)
        {
            // Returns at the first failed check, with only Message set.
            Result result = new Result();

            List<Mesh> meshes = opt.Meshes.Where(m => m != null).ToList();
            if (meshes.Count == 0)      { result.Message = "No mesh to label."; return result; }
            if (opt.GuideSpace <= 0.0)  { result.Message = "GuideSpace has to be greater than zero."; return result; }
            if (opt.W <= 0.0)           { result.Message = "W has to be greater than zero."; return result; }

            if (!TryCameraPlane(opt.View, out Plane world))
            { result.Message = "No viewport to read the camera from."; return result; }

            Plane plane = world;
            // Only the copy is rotated; world keeps the camera frame, which Search and Draw use to
            // orient the frames and callouts.
            plane.Rotate(RhinoMath.ToRadians(opt.PlaneAngle), plane.ZAxis);

            // Absolute distance tolerance.
            double d_tol = GL.Tolerance;

            Sorted sorted = Sort(meshes, ref plane, opt.SortType, opt.GuideSpace, opt.NumDir);
            if (sorted.Points.Count == 0) { result.Message = "Could not work out where the parts are."; return result; }

            // frame size the search works with
            double frameHeight = opt.CalloutType == Shape.Circle ? opt.W : opt.H;
            int perQuadrant;
            // The arc step and point spacing use W for circles and the smaller of H and W for
            // rectangles.
            List<Point3d> vectors = CandidateVectors(opt.CalloutType == Shape.Circle ? opt.W : Math.Min(frameHeight, opt.W),
                                    opt.Angle, opt.AngleRange, opt.Dist, opt.MaxStep, d_tol, out perQuadrant);
            if (perQuadrant == 0) { result.Message = "Could not build any candidate position; check Dist and AngleRange."; return result; }

            // the search runs on the rotated plane, the callouts are drawn
            // on the camera plane.
            Placement placement = Search(sorted.Points, sorted.Meshes, opt.W, frameHeight,
                                         world, plane, sorted.Regions, vectors, perQuadrant, d_tol);

            world.Origin = plane.Origin;
            Draw(placement, sorted.Points, world, opt.CalloutType, opt.W, result);
            result.NotFound.AddRange(placement.NotFound);

            // The rotated plane, with the origin at the top centre of the
            // content box.
            Plane top = plane;
            top.Origin = sorted.TopCenter;
            result.PlaneTop = top;

            // Finish expects Draw to have filled Planes, Callouts, Lines and SNs with one entry
            // per part at matching indices.
            Finish(opt, result, d_tol);
            AddReferenceCurves(opt, result, sorted, top);

            return result;
        }

        // ------------------------------------------------------------------
        // Stage 4: shift the callouts, fit the leaders and add the numbers.
        // ------------------------------------------------------------------

        static void Finish(Options opt, Result res, double d_tol)
        {
            Rhino.DocObjects.Font.FontStyle style = Rhino.DocObjects.Font.FontStyle.Italic;
            // FontWeight 7 gives Bold; 12 is clamped to index 9 and then replaced by Normal on the
            // next line.
            Rhino.DocObjects.Font.FontWeight weight = WEIGHTS[Math.Min(Math.Max(opt.FontWeight, 0), WEIGHTS.Length - 1)];
            if (opt.FontWeight <= 0 || opt.FontWeight >= WEIGHTS.Length) weight = Rhino.DocObjects.Font.FontWeight.Normal;

            // The font is always italic, with no underline or strikeout; a blank name falls back
            // to Arial.
            Rhino.DocObjects.Font font = new Rhino.DocObjects.Font(
                string.IsNullOrWhiteSpace(opt.Font) ? "Arial" : opt.Font,
                weight, style, false, false);

            for (int i = 0; i < res.Planes.Count; i++)
            {
                Plane plane = res.Planes[i];

                // lift the plane and the callout along the plane normal
                Vector3d up = plane.ZAxis;
                // A PlaneShift of 0 leaves every callout in place.
                up.Unitize();
                up *= opt.PlaneShift;
                plane.Origin = plane.Origin + up;
                res.Planes[i] = plane;
                res.Callouts[i].Translate(up);

                // A non-zero offset grows or shrinks the callout curve; the
                // leader is then ended on the curve the callout ends up with.
                if (Math.Abs(opt.CalloutOffset) > RhinoMath.ZeroTolerance)
                {
                    // The offset is taken in the shifted callout plane with sharp corners; if it
                    // fails, the unshifted-size curve is kept.
                    Curve[] moved = res.Callouts[i].Offset(plane, opt.CalloutOffset, d_tol, CurveOffsetCornerStyle.Sharp);
                    if (moved != null && moved.Length > 0 && moved[0] != null)
                        res.Callouts[i] = moved[0];
                }

                Curve line = res.Lines[i];
                // The leader start stays on the part and only its end follows the shift, so a
                // non-zero PlaneShift tilts the leader out of the plane before the end is snapped
                // onto the final callout curve.
                Point3d lineEnd = line.PointAtEnd + up;
                if (res.Callouts[i].ClosestPoint(lineEnd, out double t))
                    lineEnd = res.Callouts[i].PointAt(t);
                res.Lines[i] = new LineCurve(line.PointAtStart, lineEnd);

                TextEntity label = new TextEntity();

                label.Plane = plane;
                label.PlainText = res.SNs[i].ToString();
                label.Font = font;
                label.TextVerticalAlignment = TextVerticalAlignment.Middle;
                label.TextHorizontalAlignment = TextHorizontalAlignment.Center;
                // A height of zero or below falls back to 1.
                label.TextHeight = opt.TextHeight > 0.0 ? opt.TextHeight : 1.0;

                res.Texts.Add(label);
            }
        }

        /// <summary>
        /// Draws the optional sort guide with an arrowhead and the optional plane axes, all
        /// flattened onto or built in planeTop. Sizes scale with the plan diagonal of the content
        /// box. A zero diagonal draws nothing.
        /// </summary>
        static void AddReferenceCurves(Options opt, Result res, Sorted sorted, Plane planeTop)
        {
            double dx = sorted.BoxAll.X.Length;
            double dy = sorted.BoxAll.Y.Length;
            // Uses only the box's X and Y extents; for 300 by 400 the diagonal is 500.
            double length = Math.Sqrt(dx * dx + dy * dy);
            if (length <= RhinoMath.ZeroTolerance) return;

            Transform flatten = Transform.PlanarProjection(planeTop);

            // sortCrvArrows: the sort guide plus a wedge at its end
            if (opt.SortCrv && sorted.SortCurve != null)
            {
                Curve sorting = sorted.SortCurve.DuplicateCurve();
                sorting.Transform(flatten);
                res.SortRef.Add(sorting);
                // The arrowhead points along the end tangent of the flattened guide, so it shows
                // the direction the numbering runs.
                res.SortRef.Add(ArrowHead(sorting.PointAtEnd, sorting.TangentAtEnd, planeTop.ZAxis, ARROW_SCALE * length));
            }

            // planeAxis: the plane X/Y axis, each carrying an arrowhead
            if (!opt.PlaneAxis) return;

            Vector3d xAxis = planeTop.XAxis; xAxis.Unitize();
            Vector3d yAxis = planeTop.YAxis; yAxis.Unitize();

            // The line is centred on the top-centre origin and is as long as the diagonal.
            Line line = new Line(planeTop.Origin - xAxis * (0.5 * length), xAxis, length);
            LineCurve xCurve = new LineCurve(line);

            Point3d tip = line.To;
            Vector3d back = xAxis * (-ARROW_SCALE * length);
            Vector3d side = yAxis * (ARROW_SCALE * length);
            // Barbs sit one arrow size back from the tip and one size to each side, so the head is
            // a right-angled wedge.
            PolylineCurve xArrow = new PolylineCurve(new[] { tip + back + side, tip, tip + back - side });

            // Turning the X axis pair 90 degrees about the normal lays it along the plane Y axis,
            // arrow included.
            Transform spin = Transform.Rotation(RhinoMath.ToRadians(90.0), planeTop.ZAxis, planeTop.Origin);
            Curve xCurveY = xCurve.DuplicateCurve();
            Curve xArrowY = xArrow.DuplicateCurve();
            xCurveY.Transform(spin);
            xArrowY.Transform(spin);

            res.AxisX.Add(xCurve);
            res.AxisX.Add(xArrow);
            res.AxisY.Add(xCurveY);
            res.AxisY.Add(xArrowY);
        }

        /// <summary>
        /// Turns the unit tangent by plus and minus 135 degrees about axis to get two barbs, each
        /// 45 degrees off the reverse tangent and 90 degrees apart, scaled to d_size; with a size
        /// of 10 each barb is 10 long.
        /// </summary>
        static Curve ArrowHead(Point3d pt, Vector3d tangent, Vector3d axis, double d_size)
        {
            Vector3d forward = tangent; forward.Unitize();
            forward.Rotate(RhinoMath.ToRadians(135.0), axis);
            forward *= d_size;

            Vector3d backward = tangent; backward.Unitize();
            backward.Rotate(RhinoMath.ToRadians(-135.0), axis);
            backward *= d_size;

            return new PolylineCurve(new[] { pt + forward, pt, pt + backward });
        }
    }
}
