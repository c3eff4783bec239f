using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace galvaVex.CurveCommands
{
    public class FilletCornerCuttingAllCommand : Command
    {
        // The ini section and key the radius is remembered under
        const string SECTION = "cncfillet";
        const string KEY_RADIUS = "radius";

        readonly ZensaVan.Localization.Localizer L = ZensaVan.Localization.Localizer.Create();

        // Registered in the constructor, before any STR call
        void RegisterLocalization()
        {
            L.RegSTR("Select polycurves", new[]
            {
                ("en-US", "Select polycurve(s) to fillet"),
                ("ko-KR", "필렛할 커브를 선택하세요"),
                ("ja-JP", "フィレットするポリカーブを選択"),
                ("zh-CN", "选择要倒圆角的多重曲线"),
                ("zh-TW", "選取要倒圓角的多重曲線"),
                ("fr-FR", "Sélectionnez les polycourbes à raccorder"),
                ("de-DE", "Polykurven zum Verrunden wählen"),
                ("it-IT", "Seleziona le polycurve da raccordare"),
                ("es-ES", "Seleccione las polícurvas que empalmar"),
                ("cs-CZ", "Vyberte polykřivky k zaoblení"),
                ("pl-PL", "Wybierz polikrzywe do zaokrąglenia"),
                ("pt-PT", "Selecione as policurvas a arredondar"),
                ("pt-BR", "Selecione as policurvas a arredondar"),
                ("ru-RU", "Выберите поликривые для скругления"),
            });

            L.RegSTR("Radius", new[]
            {
                ("en-US", "Radius"), ("ko-KR", "반경"), ("ja-JP", "半径"), ("zh-CN", "半径"),
                ("zh-TW", "半徑"), ("fr-FR", "Rayon"), ("de-DE", "Radius"), ("it-IT", "Raggio"),
                ("es-ES", "Radio"), ("cs-CZ", "Poloměr"), ("pl-PL", "Promień"), ("pt-PT", "Raio"),
                ("pt-BR", "Raio"), ("ru-RU", "Радиус"),
            });
        }

        public FilletCornerCuttingAllCommand()
        {
            Instance = this;

            RegisterLocalization();
        }
        public static FilletCornerCuttingAllCommand Instance
        {
            get;
            private set;
        }

        public override string EnglishName
        {
            get { return "FilletCornerCuttingAll"; }
        }

        // The ini the command reads its last radius from and writes it back to
        static string IniPath
        {
            get { return System.IO.Path.Combine(ZensaVan.Utilities.UTL.GalvaVexDirectory(), "galvaVex.ini"); }
        }

        protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
        {
            if (!galvaVex.Utilities.LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

            GetObject go = new GetObject();
            go.SetCommandPrompt(L.STR("Select polycurves"));
            go.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success)
                return go.CommandResult();

            double tol = doc.ModelAbsoluteTolerance;
            string ini = IniPath;

            double radius = ZensaVan.Utilities.UTL.GetSetting(ini, SECTION, KEY_RADIUS, 1.0);
            // The radius must be at least ten times the model tolerance, so the arcs stay clearly
            // larger than the intersection tolerance.
            Result rr = RhinoGet.GetNumber(L.STR("Radius"), false, ref radius, tol * 10.0, double.MaxValue);
            if (rr != Result.Success) return rr;
            // The radius is stored in invariant culture so it parses the same whatever the locale.
            ZensaVan.Utilities.UTL.SaveSetting(ini, SECTION, KEY_RADIUS, radius.ToString(CultureInfo.InvariantCulture));

            // The fillet circles are built in the active construction plane
            Plane cplane = doc.Views.ActiveView == null ? Plane.WorldXY : doc.Views.ActiveView.ActiveViewport.ConstructionPlane();

            // Capture the selection before replacing, replacing keeps each object's id
            List<ObjRef> objects = new List<ObjRef>(go.Objects());

            doc.Views.RedrawEnabled = false;
            foreach (ObjRef objref in objects)
            {
                Curve curve = objref.Curve();
                if (curve == null)
                    continue;

                Curve fillet = CutCorners(curve, radius, cplane, tol);
                if (fillet == null)
                    continue;

                doc.Objects.Replace(objref, fillet);
            }

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();
            return Result.Success;
        }

        // One arc per corner, tangent to both segments, with the corner piece between
        // discarded. Returns null when no curve fit, so the caller leaves the object alone.
        static Curve CutCorners(Curve curve, double f_radius, Plane cplane, double tol)
        {
            bool closed = curve.IsClosed;
            Interval dom = curve.Domain;

            // Where two segments meet, this point belongs to both.
            List<Point3d> seams = new List<Point3d>();
            double from, to;
            // Each search resumes from the previous discontinuity, so every corner is found once,
            // in domain order.
            for (from = dom.Min; curve.GetNextDiscontinuity(Continuity.G1_continuous, from, dom.Max, out to); from = to)
                seams.Add(curve.PointAt(to));

            // Parameter and segment direction of every corner. For a closed curve the seam
            // is a corner too, because the curve wraps around it.
            List<double> ts = new List<double>();
            List<Vector3d> tan = new List<Vector3d>();
            List<Vector3d> tanReverse = new List<Vector3d>();
            // The reversed copy gives the direction leaving each corner the other way round. Its
            // tangent, added to the forward one, gives the bisector.
            Curve rev = curve.DuplicateCurve() as Curve;
            rev.Reverse();

            if (closed)
            {
                double tmp;
                if (curve.ClosestPoint(curve.PointAtStart, out tmp))
                {
                    ts.Add(tmp);
                    tan.Add(curve.TangentAt(tmp));
                }

                // After Reverse the seam is still the shared point but it is the end
                // that will be met, so that direction is taken from here
                if (rev.ClosestPoint(curve.PointAtStart, out tmp))
                    tanReverse.Add(rev.TangentAt(tmp));
            }
            foreach (Point3d p in seams)
            {
                double t;
                if (!curve.ClosestPoint(p, out t))
                    continue;
                ts.Add(t);
                tan.Add(curve.TangentAt(t));

                if (rev.ClosestPoint(p, out t))
                    tanReverse.Add(rev.TangentAt(t));
            }

            // Every corner needs both directions. If a reverse lookup failed, the lists no longer
            // line up by index, so the whole curve is abandoned.
            if (ts.Count == 0 || ts.Count != tanReverse.Count)
                return null;

            // One arc per corner. The arc belongs to the output, it does not decide where
            // the curve is cut.
            List<Curve> arcs = new List<Curve>();
            List<Point3d[]> ends = new List<Point3d[]>();
            for (int i = 0; i < ts.Count; i++)
            {
                Point3d corner = curve.PointAt(ts[i]);

                Vector3d bisector = (tan[i] + tanReverse[i]) / 2.0;
                // Unitize fails when the two directions cancel, and such a corner gets no arc.
                if (!bisector.Unitize())
                    continue;

                Plane pl = cplane;
                pl.Origin = corner + bisector * f_radius;

                ArcCurve circle = new ArcCurve(new Circle(pl, f_radius));
                CurveIntersections cis = Intersection.CurveCurve(curve, circle, tol, tol);
                // Only two or three crossings give a clean pair of ends on either side of the
                // corner. Any other count means the circle met other parts of the curve, and the
                // corner is skipped.
                if (cis == null || (cis.Count != 2 && cis.Count != 3))
                    continue;

                // Each end is taken on its own side of the corner. For a closed curve the
                // first corner sits on the seam, so its ends are taken from the pair
                // reaching round there.
                Point3d endA, endB;
                if (i == 0 && closed)
                {
                    endA = cis[cis.Count - 1].PointA;
                    endB = cis[cis.Count - 2].PointA;
                }
                else
                {
                    endA = cis[0].PointA;
                    endB = cis[cis.Count - 1].PointA;
                }

                Arc arc = new Arc(endA, corner, endB);
                if (!arc.IsValid)
                    continue;

                arcs.Add(new ArcCurve(arc));
                ends.Add(new Point3d[] { endA, endB });
            }

            // Nothing fit at this radius: leave the curve untouched
            if (arcs.Count == 0)
                return null;

            // Keep only what lies between a landing and the next corner, so the small
            // triangle each arc replaces is gone.
            List<double> cuts = new List<double>();
            // For a closed curve each kept span runs from one arc's second end to the next arc's
            // first end, wrapping from the last arc to the first.
            if (closed)
            {
                for (int i = 0; i < ends.Count - 1; i++)
                {
                    if (!AddSpan(curve, ends[i][1], ends[i + 1][0], cuts))
                        return null;
                }
                if (!AddSpan(curve, ends[ends.Count - 1][1], ends[0][0], cuts))
                    return null;
            }
            else
            {
                // For an open curve cuts holds pairs (start, first end A), (end B, next end A) …
                // (last end B, end). Each pair bounds one piece to keep.
                cuts.Add(dom.Min);
                foreach (Point3d[] end in ends)
                {
                    if (!AddSpan(curve, end[0], end[1], cuts))
                        return null;
                }
                cuts.Add(dom.Max);
            }

            List<Curve> pieces = new List<Curve>();
            // Cuts are read strictly in pairs. A trim that fails only drops that piece, and the
            // join then decides the result.
            for (int i = 0; i + 1 < cuts.Count; i += 2)
            {
                Curve span = curve.Trim(cuts[i], cuts[i + 1]);
                if (span != null)
                    pieces.Add(span);
            }
            pieces.AddRange(arcs);

            Curve[] joined = Curve.JoinCurves(pieces, tol, false);
            return joined == null || joined.Length != 1 ? null : joined[0];
        }

        // Adds the parameters where a piece should start and end, so that the part
        // between two corners is kept
        static bool AddSpan(Curve curve, Point3d from, Point3d to, List<double> v_cuts)
        {
            double a, b;
            if (!curve.ClosestPoint(from, out a))
                return false;
            if (!curve.ClosestPoint(to, out b))
                return false;
            v_cuts.Add(a);
            v_cuts.Add(b);
            return true;
        }
    }
}
