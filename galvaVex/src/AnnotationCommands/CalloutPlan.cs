/*
 * Places numbered callout badges around a set of meshes in a view plane. Build turns the view
 * plane by the recipe's angle, then Sort measures each mesh's centroid in that plane, orders the
 * meshes by the chosen key and gives each one a quadrant. Candidates lays rings of offsets for one
 * quadrant and mirrors them into four blocks. Search walks the anchors in sorted order and takes,
 * for each, the first offset in its block whose badge footprint projects onto nothing and whose
 * leader and outline cross nothing already placed. Each placement joins the obstacles, so where a
 * callout lands depends on the callouts sorted before it. Shape then turns the placed points into
 * badge curves, edge-trimmed leaders and labels.
 */
using System;
using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace galvaVex.AnnotationCommands
{
    /// <summary>
    /// The mathematics behind picking where callouts go. The view is cut into quadrants at the
    /// model's own middle. Candidate offsets are tried in order until one is free - clear of
    /// the meshes and of anything that is already there - and that is where the callout sits.
    /// A callout that finds nothing free is marked crowded and stacked on its quadrant's
    /// first candidate.
    ///
    /// This is the half of the tool that depends on nothing but geometry. The command
    /// supplies the view.
    /// </summary>
    internal static class CalloutPlan
    {
        /// <summary>
        /// The number of sample points Probes builds for one badge footprint; it is used only as
        /// that list's starting capacity.
        /// </summary>
        private const int PROBES=17;

        /// <summary>
        /// Meshes and ids are paired by index, so ids[i] belongs to meshes[i]. A mesh with no
        /// matching id gets an empty Guid in Shape.
        /// </summary>
        public static CalloutResult Build(List<Mesh> v_meshes,List<Guid> v_ids,Plane view,
            CalloutRecipe recipe,double tol)
        {
            var result=new CalloutResult();
            // With no meshes the result has no spots, no top plane and no guide.
            if (v_meshes.Count==0) { return result; }

            Plane v_turn=view;
            // Plane is a struct, so only the copy turns. The unturned view stays the plane that
            // Search and Shape measure against, while v_turn sets the candidate directions and the
            // top plane.
            v_turn.Rotate(RhinoMath.ToRadians(recipe.PlaneAngle),v_turn.ZAxis);

            // Sorted and classified before anything is drawn.
            if (!Sort(v_meshes,v_turn,recipe,out var v_order,out var v_anchors,out var v_regions,
                out var v_guide,out var v_top,out var v_middle,out result.Whole,out result.Reach))
            return result;

            // The meshes in placement order. Every mesh passes Sort when it returns true, so this
            // step only reorders them.
            var v_survivors=new List<Mesh>(v_order.Count);
            foreach (int n_at in v_order) { v_survivors.Add(v_meshes[n_at]); }

            // The badge height. A circle's height is its width, since both are its diameter.
            double f_reserve=recipe.Kind==CalloutKind.Circle ? recipe.Width : recipe.Height;
            // Candidate rings are spaced by the smaller badge side. Each of the four quadrant
            // blocks holds n_perQuadrant offsets.
            var v_reserve=Candidates(recipe,Math.Min(recipe.Width,f_reserve),out int n_perQuadrant);
            // With no candidates there are no spots, but the Whole and Reach values set by Sort
            // are kept.
            if (v_reserve.Count==0) { return result; }

            Search(v_anchors,v_survivors,recipe.Width,f_reserve,view,v_turn,v_regions,
                v_reserve,n_perQuadrant,tol,out var v_placed,out var v_crowded);

            Shape(result,v_order,v_ids,v_anchors,v_placed,v_crowded,view,recipe,tol);
            // The top plane keeps the turned orientation but sits over the centre of the combined
            // box, at its highest point.
            result.Top=v_turn;
            result.Top.Origin=v_top;

            if (v_guide!=null)
            {
                // `ZAxis` is a unit vector, so the shift along it is the gap between the top
                // and the middle measured along the plane's normal.
                double f_height=(v_top-v_middle)*v_turn.ZAxis;
                // The guide was built through the middle, which is the average of the per-mesh
                // tops, so this shift lifts it to the overall top.
                v_guide.Translate(v_turn.ZAxis*f_height);
            }

            result.Guide=v_guide;
            return result;
        }

        /// <summary>
        /// Sorted in the plane the callouts are drawn in. The middle is the average of the
        /// centroids; the top sits over the centre of the combined box at its highest point.
        /// </summary>
        private static bool Sort(List<Mesh> v_meshes,Plane plane,CalloutRecipe recipe,
            out List<int> v_order,out List<Point3d> v_anchors,out List<int> v_regions,
            out Curve guide,out Point3d topCentre,out Point3d middle,out BoundingBox whole,
            out double f_reach)
        {
            v_order=new List<int>();
            v_anchors=new List<Point3d>();
            v_regions=new List<int>();
            guide=null;
            topCentre=Point3d.Origin;
            middle=Point3d.Origin;
            whole=BoundingBox.Empty;
            f_reach=0d;

            // Maps world coordinates into the turned plane's own coordinates. Each box below is
            // therefore aligned with the plane, and its Z is height along the plane normal.
            var turn=Transform.ChangeBasis(Plane.WorldXY,plane);
            var worked=BoundingBox.Empty;
            var centroids=new List<Point3d>(v_meshes.Count);
            foreach (var mesh in v_meshes)
            {
                var box=mesh.GetBoundingBox(turn);
                // One mesh without a valid box aborts the whole sort, and Build returns before
                // placing anything.
                if (!box.IsValid) { return false; }
                worked.Union(box);
                // Whole stays world-aligned, unlike worked, which is measured in the plane.
                whole.Union(mesh.GetBoundingBox(true));
                var v_at=Centroid(mesh);
                v_at.Transform(turn);
                // The centroid, not the middle of the box, lifted to the top of the box.
                centroids.Add(plane.PointAt(v_at.X,v_at.Y,box.Max.Z));
            }
            if (centroids.Count==0) { return false; }

            // This is the centre of the combined in-plane box, taken at its greatest height along
            // the normal.
            topCentre=plane.PointAt((worked.Min.X+worked.Max.X)/2d,
                (worked.Min.Y+worked.Max.Y)/2d,worked.Max.Z);

            // The diagonal of the combined box in the view plane.
            f_reach=Math.Sqrt(
                Math.Pow(worked.Max.X-worked.Min.X,2d)+
                Math.Pow(worked.Max.Y-worked.Min.Y,2d));

            foreach (var point in centroids) { middle=middle+point; }
            // The middle is the plain mean of the lifted centroids, so it sits at the average of
            // the per-mesh top heights. That can be below topCentre: tops at heights 2 and 4 give
            // a middle at 3.
            middle=middle/centroids.Count;

            // Plane is passed by value, so moving its origin affects only this method. The
            // coordinates, angles and quadrants below, the Along grid and the Ruler are all
            // measured about the middle.
            plane.Origin=middle;

            // Coordinates, angle and quadrant of each centroid in the plane, about the middle.
            var v_x=new List<double>(centroids.Count);
            var v_y=new List<double>(centroids.Count);
            var v_angles=new List<double>(centroids.Count);
            var v_source=new List<int>(centroids.Count);

            foreach (var point in centroids)
            {
                plane.ClosestParameter(point,out double x,out double y);
                v_x.Add(x);
                v_y.Add(y);

                double f_angle=Math.Atan2(y,x);
                // Atan2 returns -pi..pi; this folds it into 0..2pi, so a Radial sort runs
                // counter-clockwise from the plane's +X axis. For example, (0,-1) gives -pi/2 and
                // is stored as 3pi/2.
                if (f_angle<0) { f_angle+=RhinoMath.TwoPI; }
                v_angles.Add(f_angle);

                // Quadrants are numbered 0 to 3 counter-clockwise from +X+Y, matching the block
                // order from Candidates. A centroid lying exactly on either axis falls through to
                // 3.
                v_source.Add(x>0 && y>0 ? 0 :x<0 && y>0 ? 1 :x<0 && y<0 ? 2 :3);
            }

            var v_keys=new List<double>(centroids.Count);
            // A sort name that is not listed falls to the default and sorts by X.
            switch (recipe.Sort)
            {
                case "Y": v_keys.AddRange(v_y); break;
                case "X+Y": for (int n=0;n<v_x.Count;n++) { v_keys.Add(v_x[n]+v_y[n]); } break;
                case "Radial": v_keys.AddRange(v_angles); break;
                // The keys are the input indices, so Pick keeps the order in which the meshes were
                // given.
                case "Pick": for (int n=0;n<v_x.Count;n++) { v_keys.Add(n); } break;
                case "Spiral":
                case "Zigzag": v_keys.AddRange(Along(centroids,plane,recipe,out guide)); break;
                default: v_keys.AddRange(v_x); break;
            }

            for (int n=0;n<v_keys.Count;n++) { v_order.Add(n); }
            // v_order lists mesh indices by ascending key. List.Sort is not stable, so equal keys
            // have no guaranteed order.
            v_order.Sort((one,other) => v_keys[one].CompareTo(v_keys[other]));

            // Ruler yields null for Pick and for unlisted names, which leaves Build with no guide.
            if (guide==null) { guide=Ruler(recipe.Sort,plane,v_x,v_y); }

            if (recipe.Reverse)
            {
                // Order and guide are reversed together, so the guide's direction keeps matching
                // the callout numbering.
                v_order.Reverse();
                guide?.Reverse();
            }

            foreach (int n_at in v_order)
            {
                v_anchors.Add(centroids[n_at]);
                // Each anchor's quadrant is mapped through the spread setting, giving the
                // candidate block that Search will use.
                v_regions.Add(Narrowed(v_source[n_at],recipe.Spread));
            }

            return true;
        }

        /// <summary>
        /// Where the badge is anchored. Falls back to the middle of the bounding box when the
        /// area centroid cannot be computed.
        /// </summary>
        private static Point3d Centroid(Mesh mesh)
        {
            // Area centroid of the mesh surface. First moments are requested because the centroid
            // comes from them; second and product moments are skipped.
            var props=AreaMassProperties.Compute(mesh,true,true,false,false);
            return props==null ? mesh.GetBoundingBox(true).Center : props.Centroid;
        }

        private static Transform Turn(Plane plane)
        {
            // Dropping the origin leaves a pure rotation into the plane's axes. It turns local
            // offsets about a point without moving them.
            plane.Origin=Point3d.Origin;
            return Transform.PlaneToPlane(Plane.WorldXY,plane);
        }

        /// <summary>
        /// Keys the points by where they fall along a spiral or zigzag path laid over their
        /// extent in the plane, and hands that path back as the guide.
        /// </summary>
        private static List<double> Along(List<Point3d> v_at,Plane plane,
            CalloutRecipe recipe,out Curve guide)
        {
            guide=null;
            var v_keys=new List<double>(v_at.Count);

            // These track the points' extent in plane coordinates, measured about the middle.
            double f_u=double.MaxValue, f_uMax=double.MinValue;
            double f_v=double.MaxValue, f_vMax=double.MinValue;
            foreach (var point in v_at)
            {
                plane.ClosestParameter(point,out double u,out double v);
                f_u=Math.Min(f_u,u); f_uMax=Math.Max(f_uMax,u);
                f_v=Math.Min(f_v,v); f_vMax=Math.Max(f_vMax,v);
            }

            // This guards the divisions below against a zero or negative GuideSpace.
            double step=Math.Max(recipe.GuideSpace,RhinoMath.ZeroTolerance);
            // Cell counts round the extent to whole steps, with at least one, and the spacing is
            // then stretched to fit. Example: an extent of 10 with GuideSpace 3 gives round(3.33)
            // = 3 columns 3.33 apart, so 4 grid columns.
            int cols=Math.Max(1,(int)Math.Round((f_uMax-f_u)/step));
            int rows=Math.Max(1,(int)Math.Round((f_vMax-f_v)/step));
            double spacingU=(f_uMax-f_u)/cols;
            double spacingV=(f_vMax-f_v)/rows;

            // The grid is indexed [row, column], with rows along plane Y and columns along plane
            // X, spanning the points' extent.
            var v_grid=new Point3d[rows+1,cols+1];
            for (int r=0;r<=rows;r++)
            {
                for (int c=0;c<=cols;c++)
                {
                    v_grid[r,c]=plane.PointAt(f_u+c*spacingU,f_v+r*spacingV);
                }
            }

            var v_path=new List<Point3d>();
            if (recipe.Sort=="Spiral") { Spiral(v_grid,rows+1,cols+1,v_path); }
            else { Snake(v_grid,rows+1,cols+1,v_path); }

            // Nothing worth drawing when there are not two points for it.
            if (v_path.Count<2)
            {
                // Each point falls back to its input index as its key.
                for (int n_at=0;n_at<v_at.Count;n_at++) { v_keys.Add(n_at); }
                return v_keys;
            }

            guide=new PolylineCurve(v_path);
            foreach (var point in v_at)
            {
                // Each point is flattened onto the plane and keyed by the parameter of its nearest
                // spot on the path, which grows along the path. A failed closest-point search keys
                // it 0.
                v_keys.Add(guide.ClosestPoint(plane.ClosestPoint(point),out var param) ? param : 0d);
            }
            return v_keys;
        }

        /// <summary>
        /// Outside in, ring by ring, missing no grid point.
        /// </summary>
        private static void Spiral(Point3d[,] v_grid,int n_rows,int n_cols,List<Point3d> v_path)
        {
            // Each pass peels one ring of the grid. It walks the first row by increasing column,
            // the last column by increasing row, the last row back and the first column back,
            // shrinking a bound after each side. Example: a 2 by 2 grid gives [0,0], [0,1], [1,1],
            // [1,0].
            for (int top=0,left=0,right=n_cols,base_=n_rows; left<right && top<base_;left++)
            {
                for (int c=left;c<right;c++) { v_path.Add(v_grid[top,c]); }
                top++;
                for (int r=top;r<base_;r++) { v_path.Add(v_grid[r,right-1]); }
                right--;
                // The walk stops when a single row or column remains, so that line is not walked
                // back over a second time.
                if (left>=right || top>=base_) { break; }
                for (int c=right-1;c>=left;c--) { v_path.Add(v_grid[base_-1,c]); }
                base_--;
                for (int r=base_-1;r>=top;r--) { v_path.Add(v_grid[r,left]); }
            }
        }

        /// <summary>
        /// Rows alternate direction: even rows run by increasing column and odd rows by decreasing
        /// column. Consecutive path points are therefore always grid neighbours.
        /// </summary>
        private static void Snake(Point3d[,] v_grid,int n_rows,int n_cols,List<Point3d> v_path)
        {
            for (int r=0;r<n_rows;r++)
            {
                if (r%2==0) { for (int c=0;c<n_cols;c++) { v_path.Add(v_grid[r,c]); } }
                else { for (int c=n_cols-1;c>=0;c--) { v_path.Add(v_grid[r,c]); } }
            }
        }

        /// <summary>
        /// A straight ruler along the sort axis, or an arc for a radial sort.
        /// </summary>
        private static Curve Ruler(string s_sort,Plane plane,List<double> v_x,List<double> v_y)
        {
            double f_low=double.MaxValue,f_high=double.MinValue;
            foreach (double n in v_x) { f_low=Math.Min(f_low,n); f_high=Math.Max(f_high,n); }
            // One low and one high are taken over both x and y together, and they serve every
            // ruler shape.
            foreach (double n in v_y) { f_low=Math.Min(f_low,n); f_high=Math.Max(f_high,n); }

            // Empty coordinate lists leave low above high, which gives no ruler.
            if (f_low>f_high) { return null; }

            if (s_sort=="Radial")
            {
                // An arc about the middle, with radius equal to the lowest coordinate's magnitude,
                // sweeping 330 degrees from the plane's +X axis.
                return new ArcCurve(new Arc(plane,Math.Abs(f_low),RhinoMath.ToRadians(330d)));
            }

            Point3d v_from,v_to;
            if (s_sort=="Y")
            {
                v_from=plane.PointAt(0,f_low);
                v_to=plane.PointAt(0,f_high);
            }
            else if (s_sort=="X+Y")
            {
                // For X+Y the ruler runs along the plane's diagonal, where x and y rise together.
                v_from=plane.PointAt(f_low,f_low);
                v_to=plane.PointAt(f_high,f_high);
            }
            else if (s_sort=="X")
            {
                v_from=plane.PointAt(f_low,0);
                v_to=plane.PointAt(f_high,0);
            }
            else { return null; }

            return new LineCurve(v_from,v_to);
        }

        /// <summary>
        /// The quadrant of candidates a callout searches, from the quadrant its object sits in
        /// and the spread asked for.
        /// </summary>
        private static int Narrowed(int n_quadrant,int n_spread)
        {
            if (n_spread==(int)CalloutSpread.Opposite)
            {
                // Opposite pairs: the upper half aims at the first quadrant, the lower half
                // at the third.
                if (n_quadrant==0 || n_quadrant==1) { return 0; }
                return 2;
            }
            // Directional sends every callout to block 0; any other spread keeps the object's own
            // quadrant.
            return n_spread==(int)CalloutSpread.Directional ? 0 : n_quadrant;
        }

        /// <summary>
        /// The candidate offsets for one quadrant, ring by ring, each ring ordered from its
        /// middle outwards, then mirrored into the other three quadrants.
        /// </summary>
        private static List<Point3d> Candidates(CalloutRecipe recipe,double f_size,out int n_perQuadrant)
        {
            var v_single=new List<Point3d>();
            n_perQuadrant=0;

            // Candidate points sit about half a badge apart along each ring.
            double f_grain=Math.Max(f_size,RhinoMath.ZeroTolerance)*0.5;

            // The base arc is centred on the world origin with radius Distance and sweeps
            // AngleRange degrees from +X. It is then turned so its middle lies at Angle; for
            // example, AngleRange 60 with Angle 45 spans 15 to 75 degrees.
            var v_lane=new Arc(Plane.WorldXY,recipe.Distance,RhinoMath.ToRadians(recipe.AngleRange));
            v_lane.Transform(Transform.Rotation(
                RhinoMath.ToRadians(-recipe.AngleRange/2d+recipe.Angle),Point3d.Origin));

            // Ring n lies n badge sizes from the base arc. A MaxStep below one still yields the
            // base ring.
            for (int n_step=0;n_step<Math.Max(1,recipe.MaxStep);n_step++)
            {
                Curve v_curve=new ArcCurve(v_lane);
                if (n_step>0)
                {
                    Curve[] v_rings=v_curve.Offset(Plane.WorldXY,n_step*f_size,
                        RhinoMath.ZeroTolerance,CurveOffsetCornerStyle.None);
                    // A ring whose offset fails is skipped, which leaves fewer candidates.
                    if (v_rings==null || v_rings.Length==0) { continue; }
                    v_curve=v_rings[0];
                }

                // Example: a ring 10 long with size 2 has grain 1, so it is cut into 10 parts,
                // giving 11 points including both ends.
                int n_parts=Math.Max(1,(int)Math.Round(v_curve.GetLength()/f_grain));
                var v_height=v_curve.DivideByCount(n_parts,true);
                if (v_height==null) { continue; }

                var v_half=v_curve.PointAtNormalizedLength(0.5);
                var v_lane2=new List<Point3d>(v_height.Length);
                foreach (double t in v_height) { v_lane2.Add(v_curve.PointAt(t)); }
                // Points nearest the ring's midpoint come first, so directions near Angle are
                // tried before the ring's ends.
                v_lane2.Sort((one,other) => one.DistanceTo(v_half).CompareTo(other.DistanceTo(v_half)));

                v_single.AddRange(v_lane2);
            }

            if (v_single.Count==0) { return v_single; }

            n_perQuadrant=v_single.Count;
            var v_out=new List<Point3d>(n_perQuadrant*4);
            v_out.AddRange(v_single);
            // The blocks follow the quadrant numbers: block 1 negates X, block 2 negates both and
            // block 3 negates Y. Search finds quadrant q's offsets starting at q times
            // n_perQuadrant.
            v_out.AddRange(Mirrored(v_single,true,false));
            v_out.AddRange(Mirrored(v_single,true,true));
            v_out.AddRange(Mirrored(v_single,false,true));

            return v_out;
        }

        /// <summary>
        /// Each flag negates its coordinate; Z is kept.
        /// </summary>
        private static List<Point3d> Mirrored(List<Point3d> v_at,bool b_acrossX,bool b_acrossY)
        {
            var v_out=new List<Point3d>(v_at.Count);
            foreach (var point in v_at)
            {
                v_out.Add(new Point3d(
                    b_acrossX ? -point.X : point.X,
                    b_acrossY ? -point.Y : point.Y,point.Z));
            }
            return v_out;
        }

        /// <summary>
        /// Tries each anchor's quadrant of candidates in order and takes the first that is
        /// clear of the meshes, of the badges already placed and of their leaders. When none
        /// is, the quadrant's first candidate is used and the callout is marked crowded.
        /// </summary>
        private static void Search(List<Point3d> v_anchors,List<Mesh> v_meshes,
            double f_wide,double f_high,Plane plane,Plane turned,List<int> v_regions,
            List<Point3d> v_candidates,int n_perQuadrant,double tol,
            out List<Point3d> v_placed,out List<bool> v_crowded)
        {
            v_placed=new List<Point3d>(v_anchors.Count);
            v_crowded=new List<bool>(v_anchors.Count);

            // Footprints are tested by projecting along the view plane's normal.
            var down=plane.ZAxis;
            // face turns offsets by the turned plane, and undo by the unturned view. Candidate
            // directions follow the turn, while footprints, outlines and patches follow the view.
            var face=Turn(turned);
            var undo=Turn(plane);

            var v_blockers=new Mesh();
            // All meshes are merged into one obstacle. Each placed badge is later added to
            // v_everything as a patch, so Free also keeps later badges off earlier ones.
            foreach (var mesh in v_meshes) { v_blockers.Append(mesh); }
            var v_everything=new List<Mesh>{v_blockers};

            var v_badges=new List<Curve>();
            var v_leaders=new List<Curve>();

            // Built once, off the origin.
            var v_probes=Probes(f_wide/2d,f_high/2d);
            for (int n_at=0;n_at<v_anchors.Count;n_at++)
            {
                var v_spot=v_anchors[n_at];
                var v_measured=plane.ClosestPoint(v_spot);
                // The search happens in the view plane. rise is the anchor's height off that
                // plane, and it is added back once a spot is chosen.
                var v_rise=v_spot-v_measured;

                // The quadrant is clamped to 0..3, so the block always lies inside the mirrored
                // candidate list.
                int n_quadrant=Math.Max(0,Math.Min(3,v_regions[n_at]));
                int n_first=n_quadrant*n_perQuadrant;
                int n_end=Math.Min(v_candidates.Count,n_first+n_perQuadrant);

                var v_home=Point3d.Unset;
                bool b_crowded=true;

                for (int n_give=n_first;n_give<n_end;n_give++)
                {
                    var v_give=v_candidates[n_give];
                    v_give.Transform(face);
                    var v_site=v_measured+(v_give-Point3d.Origin);

                    // The footprint is tested first; only a free spot has its outline built and
                    // checked against earlier badges and leaders.
                    if (!Free(v_site,v_probes,undo,v_everything,down,tol)) { continue; }

                    var v_board=Outline(v_site,f_wide/2d,f_high/2d,undo);
                    if (Tangled(v_measured,v_site,v_board,v_badges,v_leaders,tol)) { continue; }

                    v_home=v_site;
                    b_crowded=false;
                    break;
                }

                if (!v_home.IsValid)
                {
                    // Nothing free. Stacked on the quadrant's first candidate.
                    var v_give=v_candidates[n_first];
                    v_give.Transform(face);
                    v_home=v_measured+(v_give-Point3d.Origin);
                }

                // placed minus anchor then equals home minus measured, an offset within the plane,
                // which Shape relies on.
                var v_at=v_home+v_rise;
                v_placed.Add(v_at);
                v_crowded.Add(b_crowded);

                // Crowded callouts are recorded too, so later callouts still steer around them.
                v_badges.Add(Outline(v_home,f_wide/2d,f_high/2d,undo));
                v_leaders.Add(new LineCurve(v_measured,v_home));
                v_everything.Add(Patch(v_home,f_wide/2d,f_high/2d,undo));
            }
        }

        /// <summary>
        /// The points that stand for a whole badge. A tile's corners alone were not enough -
        /// an object can sit on the straight between two of them and never be crossed.
        /// </summary>
        private static List<Point3d> Probes(double f_halfWide,double f_halfHigh)
        {
            // The 17 offsets are the corners, the edge midpoints, the centre and a quarter point
            // on each side of every corner. They are centred on the origin in unturned badge
            // coordinates.
            return new List<Point3d>(PROBES)
            {
                new Point3d(-f_halfWide,-f_halfHigh,0d),
                new Point3d(f_halfWide,-f_halfHigh,0d),
                new Point3d(f_halfWide,f_halfHigh,0d),
                new Point3d(-f_halfWide,f_halfHigh,0d),
                new Point3d(f_halfWide,0d,0d),
                new Point3d(-f_halfWide,0d,0d),
                new Point3d(0d,f_halfHigh,0d),
                new Point3d(0d,-f_halfHigh,0d),
                Point3d.Origin,
                new Point3d(f_halfWide,f_halfHigh/2d,0d),
                new Point3d(f_halfWide/2d,f_halfHigh,0d),
                new Point3d(-f_halfWide/2d,f_halfHigh,0d),
                new Point3d(-f_halfWide,f_halfHigh/2d,0d),
                new Point3d(-f_halfWide,-f_halfHigh/2d,0d),
                new Point3d(-f_halfWide/2d,-f_halfHigh,0d),
                new Point3d(f_halfWide/2d,-f_halfHigh,0d),
                new Point3d(f_halfWide,-f_halfHigh/2d,0d)
            };
        }

        /// <summary>
        /// A spot is occupied if any probe projects onto any blocker, whether a mesh or an earlier
        /// patch. A null result counts as free.
        /// </summary>
        private static bool Free(Point3d at,List<Point3d> v_probes,
            Transform face,List<Mesh> v_blockers,Vector3d down,double tol)
        {
            var v_where=new Point3d[v_probes.Count];
            for (int n=0;n<v_probes.Count;n++)
            {
                var local=v_probes[n];
                local.Transform(face);
                v_where[n]=at+(local-Point3d.Origin);
            }

            var v_hits=Intersection.ProjectPointsToMeshes(v_blockers,v_where,down,tol);
            return v_hits==null || v_hits.Length==0;
        }

        /// <summary>
        /// The new leader may not cross an earlier leader or outline, and the new outline may not
        /// cross an earlier leader. Overlap between outlines is caught by the patches in Free.
        /// </summary>
        private static bool Tangled(Point3d from,Point3d to,Curve badge,
            List<Curve> v_badges,List<Curve> v_leaders,double tol)
        {
            var v_leader=new LineCurve(from,to);
            foreach (var curve in v_leaders)
            {
                if (Crossed(v_leader,curve,tol)) { return true; }
                if (Crossed(badge,curve,tol)) { return true; }
            }
            foreach (var curve in v_badges)
            {
                if (Crossed(v_leader,curve,tol)) { return true; }
            }
            return false;
        }

        private static bool Crossed(Curve one,Curve other,double tol)
        {
            // The same tolerance serves both the intersection and the overlap tests.
            var v_hits=Intersection.CurveCurve(one,other,tol,tol);
            return v_hits!=null && v_hits.Count>0;
        }

        /// <summary>
        /// The badge's rectangle, turned by `face` and centred on `at`.
        /// </summary>
        private static Curve Outline(Point3d at,double f_halfWide,double f_halfHigh,Transform face)
        {
            // Five corners, with the first repeated, so the polyline is closed.
            var v_corners=new List<Point3d>
            {
                new Point3d(-f_halfWide,-f_halfHigh,0d),
                new Point3d(f_halfWide,-f_halfHigh,0d),
                new Point3d(f_halfWide,f_halfHigh,0d),
                new Point3d(-f_halfWide,f_halfHigh,0d),
                new Point3d(-f_halfWide,-f_halfHigh,0d)
            };

            for (int n=0;n<v_corners.Count;n++)
            {
                var local=v_corners[n];
                local.Transform(face);
                v_corners[n]=at+(local-Point3d.Origin);
            }
            return new PolylineCurve(v_corners);
        }

        /// <summary>
        /// A single quad face the size of a badge, placed as an obstacle for later projections.
        /// </summary>
        private static Mesh Patch(Point3d at,double f_halfWide,double f_halfHigh,Transform face)
        {
            var v_corners=new[]
            {
                new Point3d(-f_halfWide,-f_halfHigh,0d),
                new Point3d(f_halfWide,-f_halfHigh,0d),
                new Point3d(f_halfWide,f_halfHigh,0d),
                new Point3d(-f_halfWide,f_halfHigh,0d)
            };

            var v_give=new Mesh();
            foreach (var corner in v_corners)
            {
                var local=corner;
                local.Transform(face);
                v_give.Vertices.Add(at+(local-Point3d.Origin));
            }
            v_give.Faces.AddFace(0,1,2,3);
            return v_give;
        }

        private static void Shape(CalloutResult result,List<int> v_order,List<Guid> v_ids,
            List<Point3d> v_anchors,List<Point3d> v_placed,List<bool> v_crowded,
            Plane plane,CalloutRecipe recipe,double tol)
        {
            double half=recipe.Width/2d;
            // The half-height, which for a circle is its radius.
            double f_halfHigh=(recipe.Kind==CalloutKind.Circle ? recipe.Width : recipe.Height)/2d;

            for (int n_at=0;n_at<v_placed.Count;n_at++)
            {
                var at=plane;
                // Every badge frame uses the unturned view orientation, lifted along its normal by
                // PlaneShift.
                at.Origin=v_placed[n_at]+plane.ZAxis*recipe.PlaneShift;

                Curve board;
                if (recipe.Kind==CalloutKind.Circle) { board=new ArcCurve(new Circle(at,half)); }
                else { board=Outline(at.Origin,half,f_halfHigh,Turn(at)); }

                if (Math.Abs(recipe.Offset)>RhinoMath.ZeroTolerance)
                {
                    // The offset is taken in the badge's frame with sharp corners; if it yields
                    // nothing, the unoffset board is kept.
                    var v_drawn=board.Offset(at,recipe.Offset,tol,CurveOffsetCornerStyle.Sharp);
                    if (v_drawn!=null && v_drawn.Length>0) { board=v_drawn[0]; }
                }

                // The leader runs from the anchor to the badge's edge, not to its centre.
                var v_spot=v_anchors[n_at];
                var v_rise=v_placed[n_at]-v_spot;
                double f_given=v_rise.Length;
                // Example: an anchor 10 from the badge centre with half-width 2 puts this point 8
                // along, 2 short of the centre. Within the half-width, the centre itself is used.
                var v_edge=f_given > half
                    ? v_spot+v_rise*((f_given-half)/f_given)
                    : v_placed[n_at];
                v_edge=v_edge+plane.ZAxis*recipe.PlaneShift;

                // The point is snapped onto the drawn board, which matters for rectangles and
                // offset boards whose edge is not half a width from the centre.
                var v_given=Edge(board,v_edge,at.Origin);

                result.Spots.Add(new CalloutSpot
                {
                    Id=v_order[n_at] < v_ids.Count ? v_ids[v_order[n_at]] : Guid.Empty,
                    Anchor=v_spot,At=at.Origin,Frame=at,Badge=board,
                    Leader=new Line(v_spot,v_given),
                    Text=Numbered(n_at+1,recipe.Numbering),
                    Crowded=v_crowded[n_at]
                });
            }
        }

        private static Point3d Edge(Curve badge,Point3d anchor,Point3d centre)
        {
            // Falls back to the badge centre when no closest point is found.
            return badge.ClosestPoint(anchor,out double t) ? badge.PointAt(t) : centre;
        }

        public static string Numbered(int n_at,int n_kind)
        {
            if (n_kind==(int)CalloutNumbering.Numbers) { return n_at.ToString(); }

            string s=Letters(n_at);
            // Small gives lowercase letters; any other non-number kind gives uppercase.
            return n_kind==(int)CalloutNumbering.Small ? s : s.ToUpperInvariant();
        }

        private static string Letters(int n_at)
        {
            // Zero and negative positions get an empty label.
            if (n_at<=0) { return ""; }

            const string alphabet="abcdefghijklmnopqrstuvwxyz";
            int n_before=0,n_digits=1;
            while (true)
            {
                // Spreadsheet-style letters: 26 one-letter labels, then 676 two-letter ones, and
                // so on, with n_before counting the labels of fewer letters. Example: 27 passes
                // the 26 singles and lands first among the pairs at index 0, reading aa; 28 reads
                // ab.
                int n_has=(int)Math.Pow(alphabet.Length,n_digits);
                if (n_at <= n_before+n_has)
                {
                    int n_at2=n_at-n_before-1;
                    var v_chars=new char[n_digits];
                    for (int r=n_digits-1;r>=0;r--)
                    {
                        // Fills from the last letter backwards, in base 26 within the chosen
                        // length.
                        v_chars[r]=alphabet[n_at2%alphabet.Length];
                        n_at2/=alphabet.Length;
                    }
                    return new string(v_chars);
                }
                n_before+=n_has;
                n_digits++;
            }
        }
    }
}
