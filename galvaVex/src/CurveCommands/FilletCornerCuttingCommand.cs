using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.IO;

using galvaVex.Utilities;
using ZensaVan.Utilities;
using ZensaVan.Localization;

namespace galvaVex.CurveCommands
{
    public class FilletCornerCuttingCommand : Command
    {
        private readonly Localizer L = Localizer.Create();
        private void RegisterLocalization()
        {
            L.RegSTR("First curve", new (string, string)[] {
              ("en-US", "First curve to fillet"),
              ("ko-KR", "필렛할 첫번째 커브"),
              ("ja-JP", "フィレットする 1 本目のカーブ"),
              ("zh-CN", "要倒圆角的第一条曲线"),
              ("zh-TW", "要倒圓角的第一條曲線"),
              ("fr-FR", "Première courbe à raccorder"),
              ("de-DE", "Erste Kurve zum Verrunden"),
              ("it-IT", "Prima curva da raccordare"),
              ("es-ES", "Primera curva que empalmar"),
              ("cs-CZ", "První křivka k zaoblení"),
              ("pl-PL", "Pierwsza krzywa do zaokrąglenia"),
              ("pt-PT", "Primeira curva a arredondar"),
              ("pt-BR", "Primeira curva a arredondar"),
              ("ru-RU", "Первая кривая для скругления"),
            });
            L.RegSTR("Second curve", new (string, string)[] {
              ("en-US", "Second curve to fillet"),
              ("ko-KR", "필렛할 두번째 커브"),
              ("ja-JP", "フィレットする 2 本目のカーブ"),
              ("zh-CN", "要倒圆角的第二条曲线"),
              ("zh-TW", "要倒圓角的第二條曲線"),
              ("fr-FR", "Deuxième courbe à raccorder"),
              ("de-DE", "Zweite Kurve zum Verrunden"),
              ("it-IT", "Seconda curva da raccordare"),
              ("es-ES", "Segunda curva que empalmar"),
              ("cs-CZ", "Druhá křivka k zaoblení"),
              ("pl-PL", "Druga krzywa do zaokrąglenia"),
              ("pt-PT", "Segunda curva a arredondar"),
              ("pt-BR", "Segunda curva a arredondar"),
              ("ru-RU", "Вторая кривая для скругления"),
            });
            L.RegSTR("No intersection", new (string, string)[] {
              ("en-US", "No intersection with the circle"),
              ("ko-KR", "원과 교차 없음"),
              ("ja-JP", "円との交点がありません"),
              ("zh-CN", "与圆没有交点"),
              ("zh-TW", "與圓沒有交點"),
              ("fr-FR", "Aucune intersection avec le cercle"),
              ("de-DE", "Kein Schnittpunkt mit dem Kreis"),
              ("it-IT", "Nessuna intersezione con il cerchio"),
              ("es-ES", "Sin intersección con el círculo"),
              ("cs-CZ", "Žádný průsečík s kružnicí"),
              ("pl-PL", "Brak przecięcia z okręgiem"),
              ("pt-PT", "Sem interseção com o círculo"),
              ("pt-BR", "Sem interseção com o círculo"),
              ("ru-RU", "Нет пересечения с окружностью"),
            });
            L.RegSTR("No corner", new (string, string)[] {
              ("en-US", "No single corner found between the two picks."),
              ("ko-KR", "찍은 두 자리 사이에 꺾인 곳이 하나가 아닙니다."),
              ("ja-JP", "指定した 2 点の間にコーナーが 1 つではありません。"),
              ("zh-CN", "所选两点之间的拐角不是一个。"),
              ("zh-TW", "所選兩點之間的轉角不是一個。"),
              ("fr-FR", "Il n'y a pas exactement un angle entre les deux points désignés."),
              ("de-DE", "Zwischen den beiden gewählten Punkten liegt nicht genau eine Ecke."),
              ("it-IT", "Tra i due punti indicati non c'è un solo angolo."),
              ("es-ES", "No hay exactamente una esquina entre los dos puntos indicados."),
              ("cs-CZ", "Mezi dvěma zvolenými místy není právě jeden roh."),
              ("pl-PL", "Między dwoma wskazanymi punktami nie ma dokładnie jednego narożnika."),
              ("pt-PT", "Não existe exatamente um canto entre os dois pontos indicados."),
              ("pt-BR", "Não existe exatamente um canto entre os dois pontos indicados."),
              ("ru-RU", "Между двумя указанными точками не ровно один угол."),
            });
        }

        // Ini section the radius setting is stored under.
        private const string SECTION = "cncfillet";

        public FilletCornerCuttingCommand()
        {
            Instance = this;
            RegisterLocalization();
        }
        public static FilletCornerCuttingCommand Instance { get; private set; }
        public override string EnglishName => "FilletCornerCutting"; //command in Rhino

        private static string IniPath => Path.Combine ( UTL.GalvaVexDirectory (), "galvaVex.ini" );

        /// <summary>
        /// Two prompts: pick the first curve, then the second. The radius
        /// option is shared by both and saved afterwards.
        /// </summary>
        protected override Result RunCommand ( RhinoDoc doc, RunMode mode )
        {
            if ( ! LicenseValidator.ValidateOrPromptUser () )
                return Result.Cancel;

            double tol = doc.ModelAbsoluteTolerance;
            string ini = IniPath;
            // The stored radius is read each run with 1.0 as default, and the option's lower limit
            // of twice the tolerance keeps the circle larger than the model tolerance.
            var radius = new OptionDouble ( UTL.GetSetting ( ini, SECTION, "radius", 1.0 ), true, tol * 2.0 );

            if ( ! Ask ( L.STR("First curve"), radius, out var firstRef ) )
                return Result.Cancel;

            // Keep the first curve highlighted while the second is picked.
            doc.Objects.Select ( firstRef.ObjectId );
            doc.Views.Redraw ();

            // Selection is cleared whether or not the second pick succeeded, so a cancel does not
            // leave the first curve highlighted.
            bool ok = Ask ( L.STR("Second curve"), radius, out var secondRef );
            doc.Objects.UnselectAll ();
            if ( ! ok )
                return Result.Cancel;

            double f_radius = radius.CurrentValue;
            UTL.SaveSetting ( ini, SECTION, "radius", f_radius );

            // Redraw is held off while curves are added and deleted so the view updates once at
            // the end.
            doc.Views.RedrawEnabled = false;

            // The same curve picked twice is one curve, not a pair.
            Result result = firstRef.ObjectId == secondRef.ObjectId
                ? Alone ( doc, firstRef, secondRef, f_radius, tol )
                : Pair ( doc, firstRef, secondRef, f_radius, tol );

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw ();
            return result;
        }

        /// <summary>
        /// One curve selection with the radius option alongside. A typed
        /// number sets the radius; changing the option keeps the prompt open.
        /// </summary>
        private bool Ask ( string s_prompt, OptionDouble radius, out ObjRef objRef )
        {
            objRef = null;
            var go = new GetObject ();
            go.SetCommandPrompt ( s_prompt );
            go.GeometryFilter = ObjectType.Curve;
            go.SubObjectSelect = false;
            // The first pick stays selected, and may be picked again to choose a corner of it.
            go.AlreadySelectedObjectSelect = true;
            go.DisablePreSelect ();
            // Accepting a bare number lets the user type a radius at the prompt instead of
            // choosing the option.
            go.AcceptNumber ( true, true );
            go.AddOptionDouble ( "Radius", ref radius );

            while ( true )
            {
                var got = go.Get ();
                if ( got == Rhino.Input.GetResult.Object )
                {
                    objRef = go.Object ( 0 );
                    return true;
                }
                if ( got == Rhino.Input.GetResult.Number )
                    radius.CurrentValue = go.Number ();
                else if ( got == Rhino.Input.GetResult.Option )
                    continue;
                else
                    return false;
            }
        }

        private Result Pair ( RhinoDoc doc, ObjRef refA, ObjRef refB, double f_radius, double tol )
        {
            var curveA = refA.Curve ();
            var curveB = refB.Curve ();
            if ( curveA == null || curveB == null )
                return Result.Failure;

            var arcs = Cut ( curveA, curveB, refA.SelectionPoint (), refB.SelectionPoint (), f_radius, tol );
            if ( arcs == null )
            {
                RhinoApp.WriteLine ( L.STR("No intersection") );
                return Result.Nothing;
            }

            foreach ( var curve in arcs )
                doc.Objects.AddCurve ( curve, refA.Object ().Attributes );
            // Originals are deleted only after every new piece has been added; on any earlier
            // failure the document is left untouched.
            doc.Objects.Delete ( refA, true );
            doc.Objects.Delete ( refB, true );

            return Result.Success;
        }

        private Result Alone ( RhinoDoc doc, ObjRef refA, ObjRef refB, double f_radius, double tol )
        {
            var curve = refA.Curve ();
            if ( curve == null )
                return Result.Failure;

            var at_a = refA.SelectionPoint ();
            var at_b = refB.SelectionPoint ();
            var attrs = refA.Object ().Attributes;

            var pieces = curve.DuplicateSegments ();
            // A curve with more than one segment is treated as a chain; the two segments nearest
            // the clicks are filleted and all others are added back unchanged before joining.
            if ( pieces != null && pieces.Length > 1 )
            {
                // Sharp corners are reported as joints between pieces.
                int i = Nearest ( pieces, at_a );
                int j = Nearest ( pieces, at_b );
                // Both clicks landing nearest the same segment, or nearest segments that share no
                // joint, means no single joint lies between them.
                int gap = Math.Abs ( i - j );
                if ( i == j || ( gap != 1 && ! ( curve.IsClosed && gap == pieces.Length - 1 ) ) )
                {
                    RhinoApp.WriteLine ( L.STR("No corner") );
                    return Result.Nothing;
                }

                var filleted = Cut ( pieces[i], pieces[j], at_a, at_b, f_radius, tol );
                if ( filleted == null )
                {
                    RhinoApp.WriteLine ( L.STR("No intersection") );
                    return Result.Nothing;
                }
                for ( int n = 0; n < pieces.Length; n++ )
                    if ( n != i && n != j )
                        filleted.Add ( pieces[n] );

                Join ( doc, filleted, attrs, tol );
                doc.Objects.Delete ( refA, true );
                return Result.Success;
            }

            if ( curve.IsClosed )
            {
                // A closed curve without segments: round it at its seam.
                var rebuilt = Seam ( curve, f_radius, tol );
                if ( rebuilt == null )
                {
                    RhinoApp.WriteLine ( L.STR("No intersection") );
                    return Result.Nothing;
                }
                Join ( doc, rebuilt, attrs, tol );
                doc.Objects.Delete ( refA, true );
                return Result.Success;
            }

            RhinoApp.WriteLine ( L.STR("No corner") );
            return Result.Nothing;
        }

        private static int Nearest ( Curve[] pieces, Point3d at )
        {
            int best = 0;
            double d_best = double.MaxValue;
            for ( int i = 0; i < pieces.Length; i++ )
            {
                // Segments whose closest point cannot be found are skipped; if all are skipped,
                // index 0 is returned.
                if ( ! pieces[i].ClosestPoint ( at, out double t_i ) )
                    continue;
                double d = pieces[i].PointAt ( t_i ).DistanceTo ( at );
                if ( d < d_best )
                {
                    d_best = d;
                    best = i;
                }
            }
            return best;
        }

        /// <summary>
        /// Joins the pieces at a slightly looser tolerance and adds the result.
        /// If nothing joins, the pieces themselves are added.
        /// </summary>
        private static void Join ( RhinoDoc doc, List<Curve> pieces, ObjectAttributes attrs, double tol )
        {
            // Joining uses a little over twice the model tolerance so the arc ends, found by
            // intersection within tolerance, still meet the trimmed curves.
            var joined = Curve.JoinCurves ( pieces, tol * 2.1 );
            Curve[] parts = joined != null && joined.Length > 0 ? joined : pieces.ToArray ();
            foreach ( var curve in parts )
                doc.Objects.AddCurve ( curve, attrs );
        }

        #region Circular tangent fillet

        /// <summary>
        /// Rounds the corner between two curves with a circular arc. Returns
        /// the two trimmed curves and the arc, or null if it cannot be built.
        /// </summary>
        private static List<Curve> Cut ( Curve a, Curve b, Point3d clickA, Point3d clickB, double f_radius, double tol )
        {
            if ( ! a.ClosestPoint ( clickA, out double t_a ) )
                return null;
            if ( ! b.ClosestPoint ( clickB, out double t_b ) )
                return null;

            // The end of each curve nearer its click.
            double fa = NearEnd ( a, t_a );
            double fb = NearEnd ( b, t_b );

            var pa = a.PointAt ( fa );
            var pb = b.PointAt ( fb );
            var da = a.TangentAt ( fa );
            var db = b.TangentAt ( fb );
            if ( ! da.Unitize () || ! db.Unitize () )
                return null;

            // Where the curves meet, or where their end tangents would cross.
            Point3d corner;
            // Ends within tolerance are treated as already touching, and the first curve's end
            // point is used as the corner.
            if ( pa.DistanceTo ( pb ) <= tol )
            {
                corner = pa;
            }
            else
            {
                // When the ends are apart, the corner is taken where the infinite lines along the
                // end tangents meet; parallel tangents give no corner and the fillet returns null.
                bool converges = Intersection.LineLine (
                    new Line ( pa, pa + da ), new Line ( pb, pb + db ),
                    out double s_a, out double _ );
                if ( ! converges )
                    return null;
                corner = new Line ( pa, pa + da ).PointAt ( s_a );
            }

            // Point both directions from the corner towards the clicks.
            if ( Vector3d.VectorAngle ( clickA - corner, da ) > Math.PI / 2.0 )
                da.Reverse ();
            if ( Vector3d.VectorAngle ( clickB - corner, db ) > Math.PI / 2.0 )
                db.Reverse ();

            // The circle is centred on the bisector at distance R from the corner.
            var da2 = (da + db) * 0.5;

            // Opposite directions sum to zero and cannot be unitized, so a straight-through join
            // yields no fillet.
            if ( ! da2.Unitize () )
                return null;

            // The circle centre sits R along the half-sum of the two unit directions from the
            // corner; for a 90° corner and R = 1 that is about 0.71 from each leg, so the circle
            // is not exactly tangent to either curve unless the corner angle makes the bisector
            // distance match.
            if ( ! Corner ( corner + da2 * f_radius, da, db, out var plane ) )
                return null;

            var ring = new ArcCurve ( new Circle ( plane, f_radius ) );

            // Each curve must cross the ring away from the corner; if the radius is larger than
            // the curve reaches, there is no such crossing and the whole fillet gives up with
            // null.
            if ( ! Away ( a, ring, corner, tol, out double t_cut_a, out var qta ) )
                return null;
            if ( ! Away ( b, ring, corner, tol, out double t_cut_b, out var qtb ) )
                return null;

            // The three-point arc passes through the corner itself, so it runs from one ring
            // crossing, through the corner, to the other; it bulges out to the corner rather than
            // cutting inside it.
            var arc = new Arc ( qta, corner, qtb );
            if ( ! arc.IsValid )
                return null;

            var keep_a = Keep ( a, t_cut_a, t_a );
            var keep_b = Keep ( b, t_cut_b, t_b );

            if ( keep_a is null || keep_b is null )
                return null;

            return [
                keep_a,
                keep_b,
                new ArcCurve ( arc ),
            ];

        }

        /// <summary>
        /// A plane at the origin whose normal is perpendicular to both directions.
        /// </summary>
        private static bool Corner ( Point3d origin, Vector3d along_a, Vector3d along_b, out Plane plane )
        {
            plane = Plane.Unset;
            var normal = Vector3d.CrossProduct ( along_a, along_b );
            // Parallel or opposite directions give a zero cross product, so no plane exists and
            // the caller returns null.
            if ( ! normal.Unitize () )
                return false;
            plane = new Plane ( origin, normal );
            return plane.IsValid;
        }

        /// <summary>
        /// The curve's end nearer the clicked parameter, measured along the curve.
        /// </summary>
        private static double NearEnd ( Curve curve, double t_click )
        {
            var domain = curve.Domain;
            var near_min = curve.Trim ( domain.Min, t_click );
            var near_max = curve.Trim ( t_click, domain.Max );
            // A click exactly at an end counts as zero length on that side. Any other failed trim
            // counts as infinitely long, so that side is never chosen as the near end; if both
            // fail the maximum end is returned.
            double len_min = t_click <= domain.Min ? 0.0 : near_min is null ? double.MaxValue : near_min.GetLength ();
            double len_max = t_click >= domain.Max ? 0.0 : near_max is null ? double.MaxValue : near_max.GetLength ();
            return len_min < len_max ? domain.Min : domain.Max;
        }

        /// <summary>
        /// The first point crossing of the curve and the ring that is not
        /// at the corner.
        /// </summary>
        private static bool Away ( Curve curve, Curve ring, Point3d corner, double tol, out double t_at, out Point3d at )
        {
            t_at = 0.0;
            at = Point3d.Unset;

            var xs = Intersection.CurveCurve ( curve, ring, tol, tol );
            if ( xs is null || xs.Count == 0 )
                return false;

            foreach ( var x in xs )
            {
                if ( ! x.IsPoint )
                    continue;
                // Crossings within ten times the tolerance of the corner are skipped, because the
                // ring passes through or near the corner point and that crossing would give a
                // zero-length cut.
                if ( x.PointA.DistanceTo ( corner ) <= tol * 10.0 )
                    continue;
                t_at = x.ParameterA;
                at = x.PointA;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The side of the cut on which the click lies.
        /// </summary>
        private static Curve Keep ( Curve curve, double t_cut, double t_click )
        {
            var domain = curve.Domain;
            // The piece containing the click is kept, so the click must not lie exactly at the cut
            // parameter; equal values keep the start side.
            return t_click > t_cut
                ? curve.Trim ( t_cut, domain.Max )
                : curve.Trim ( domain.Min, t_cut );
        }

        /// <summary>
        /// Rounds a closed curve at its seam: the curve is trimmed between
        /// the lowest and highest crossing with the ring, and an arc through
        /// the seam closes the gap.
        /// </summary>
        private static List<Curve> Seam ( Curve curve, double f_radius, double tol )
        {
            var seam = curve.PointAtStart;

            // Both directions lead away from the seam along the curve.
            var ta = curve.TangentAtStart;
            // The end tangent is negated so both vectors lead away from the seam into the curve,
            // matching the corner convention used in Cut.
            var tb = -curve.TangentAtEnd;
            if ( ! ta.Unitize () || ! tb.Unitize () )
                return null;

            var db = (ta + tb) * 0.5;
            if ( ! db.Unitize () )
                return null;

            if ( ! Corner ( seam + db * f_radius, tb, ta, out var plane ) )
                return null;

            var ring = new ArcCurve ( new Circle ( plane, f_radius ) );

            var xs = Intersection.CurveCurve ( curve, ring, tol, tol );
            if ( xs is null || xs.Count == 0 )
                return null;

            // Lowest and highest point crossing away from the seam.
            double f_cut_min = double.MaxValue;
            double f_cut_max = double.MinValue;
            foreach ( var x in xs )
            {
                if ( ! x.IsPoint )
                    continue;
                if ( x.PointA.DistanceTo ( seam ) <= tol * 10.0 )
                    continue;
                if ( x.ParameterA < f_cut_min )
                    f_cut_min = x.ParameterA;
                if ( x.ParameterA > f_cut_max )
                    f_cut_max = x.ParameterA;
            }

            // At least two distinct crossings away from the seam are needed; one crossing, or none
            // after the seam filter, leaves min not below max.
            if ( f_cut_min >= f_cut_max )
                return null;

            // The kept part is the curve between the outermost crossings, which drops the stretch
            // through the seam that the arc replaces.
            var keep = curve.Trim ( f_cut_min, f_cut_max );
            if ( keep is null )
                return null;

            var at_end = keep.PointAtEnd;
            var at_start = keep.PointAtStart;

            var arc = new Arc ( at_end, seam, at_start );
            if ( ! arc.IsValid )
                return null;

            return [
                keep,
                new ArcCurve ( arc ),
            ];
        }
        #endregion
    }
}
