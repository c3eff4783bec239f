/*
 * Marks the shortest and the longest separation between two picked curves. For each one it adds a
 * colored line with a point at each end, groups the three objects and prints the rounded length.
 * RunCommand collects the two curves and calls Mark once for the minimum and once for the maximum.
 * Mark tries the analytic closest-point query for the minimum. The maximum, and a failed minimum,
 * fall back to Extreme, a grid-sampling search that narrows a parameter bracket around the best
 * sample pair on each pass. The constructor registers the localization keys that RunCommand and
 * Mark later pass to L.STR.
 */
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using ZensaVan.Localization;
using System;
using System.Drawing;

namespace galvaVex.CurveCommands
{
    ///<summary>
    ///Finds and marks the closest and farthest distance between two curves.
    ///• Closest : minimum distance between 2 curves (green).
    ///• Farthest: maximum distance between 2 curves (red).
    ///</summary>
    public class MinMaxDistance2CrvsCommand : Command
    {
        /// <summary>
        /// Marker colors, green for the minimum pair and red for the maximum pair, applied per
        /// object through the attributes built in Mark.
        /// </summary>
        static readonly Color NEAR = Color.FromArgb(  0, 255,   0);
        static readonly Color FAR  = Color.FromArgb(255,   0,   0);
        /// <summary>
        /// Each Extreme pass evaluates (SAMPLES+1)² point pairs, here 31 × 31 = 961 distances. The
        /// next bracket spans two sample steps, so it shrinks to 2/30 of its width per pass.
        /// MAX_DEPTH caps the number of passes when the settle test never triggers.
        /// </summary>
        const int             SAMPLES = 30;
        const int             MAX_DEPTH = 40;

        /// <summary>
        /// Registers the localized strings at construction so every L.STR lookup in RunCommand and
        /// Mark finds its key.
        /// </summary>
        public MinMaxDistance2CrvsCommand( ) { Instance = this; RegisterLocalization(); }
        
        ///<summary>The only instance of the MinMaxDistance2Crvs command.</summary>
        public static MinMaxDistance2CrvsCommand Instance { get; private set; }

        public override string EnglishName => "MinMaxDistance2Crvs";


        protected override Result RunCommand( RhinoDoc doc, RunMode mode ) {
            if ( !LicenseValidator.ValidateOrPromptUser() )
                return Result.Cancel;

            // The first pick accepts any curve, including one already selected before the command.
            var go = new GetObject { };
            go.SetCommandPrompt( L.STR("Select first") );
            go.GeometryFilter = ObjectType.Curve;
            go.Get( );

            if ( go.CommandResult( ) != Result.Success )
                return go.CommandResult( );

            var refA = go.Object(0);
            var go2 = new GetObject { };
            go2.SetCommandPrompt( L.STR("Select second") );
            go2.GeometryFilter = ObjectType.Curve;
            // Preselection is off for the second pick, so the still-selected first curve is not
            // taken as the answer. Because it is not deselected, it also stays highlighted while
            // the user picks.
            go2.EnablePreSelect( false, true );
            go2.DeselectAllBeforePostSelect = false;
            // Rejects the object picked first, so the two curves are always different objects.
            go2.SetCustomGeometryFilter(
                ( RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex ) => 
                { return rhObject.Id != refA.ObjectId; }
            );
            go2.Get( );

            if ( go2.CommandResult( ) != Result.Success )
                return go2.CommandResult( );

            ObjRef refB = go2.Object(0);

            doc.Objects.UnselectAll( );

            Curve crvA = refA.Curve( );
            Curve crvB = refB.Curve( );

            // Curve() gives null when a reference holds no curve, and then nothing is drawn.
            if ( crvA == null || crvB == null )  return Result.Failure;

            // Settle threshold for Extreme: a pass that changes the best distance by less than
            // this ends the search, e.g. tolerance 0.01 gives 0.0001.
            double f_settle = doc.ModelAbsoluteTolerance / 100;
            int    n_tolerance_digits = ToleranceDigits.Of(doc);

            // Redraw stays off while both marker sets are added, and a single redraw then shows
            // them together.
            doc.Views.RedrawEnabled = false;
            Mark(doc, crvA, crvB, f_settle, b_nearest: true , NEAR, L.STR("Min Distance {0}"), n_tolerance_digits);   // minimum dist
            Mark(doc, crvA, crvB, f_settle, b_nearest: false, FAR, L.STR("Max Distance {0}"), n_tolerance_digits);   // maximum dist
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw( );

            return Result.Success;
        }

        // A / B : the two curves
        // b_nearest : search direction
        static void Mark(RhinoDoc doc, Curve a, Curve b, double f_settle, bool b_nearest, Color color, string s_format, int n_digits)
        {
            // 1) analytic path — closest points only
            Point3d point_a, point_b;

            // Only the minimum uses the analytic ClosestPoints query. The maximum always samples,
            // and a failed ClosestPoints call also falls through to sampling.
            if (!b_nearest || !a.ClosestPoints(b, out point_a, out point_b))
            {
                // 2) sampling fallback — farthest pair, or no closest pair found
                if (!Extreme(a, b, f_settle, b_nearest, out double t_a, out double t_b))  return;   // degenerate : no finite pair
                
                // Extreme returns curve parameters, which are turned back into points on each
                // curve here.
                point_a = a.PointAt(t_a);
                point_b = b.PointAt(t_b);
            }

            // 3) draw line & endpoints
            ObjectAttributes attributes = doc.CreateDefaultAttributes( );
            // Color is taken from the object rather than its layer, so the green or red shows
            // whatever the layer color is.
            attributes.ColorSource = ObjectColorSource.ColorFromObject;
            attributes.ObjectColor = color;

            // Each call creates its own group, so the min and max markers form two separate groups
            // of a line and two points.
            int n_group = doc.Groups.Add( );

            // Every new id goes through Add, which leaves out objects that failed to be created.
            Add(doc, doc.Objects.AddLine(point_a,  point_b, attributes), n_group);
            Add(doc, doc.Objects.AddPoint(point_a, attributes), n_group);
            Add(doc, doc.Objects.AddPoint(point_b, attributes), n_group);

            // 4) print the distance
            RhinoApp.WriteLine(s_format, Math.Round(point_a.DistanceTo(point_b), n_digits));
        }

        /// <summary>
        /// Puts an added object in the group. A failed AddLine or AddPoint returns Guid.Empty, and
        /// that id is skipped.
        /// </summary>
        static void Add(RhinoDoc doc, Guid id, int n_group)  {
            if ( id != Guid.Empty )  doc.Groups.AddToGroup(n_group, id);
        }

        // Global search then progressive bracketing around the current best pair.
        // Progressive : the bracket narrows around the best sample each pass — settles
        // towards the extreme.
        static bool Extreme(Curve a, Curve b, double f_settle, bool b_nearest, out double t_a, out double t_b)
        {
            Interval ia = a.Domain;
            Interval ib = b.Domain;

            // a0..a1 and b0..b1 are the current search brackets, starting as the full domains and
            // narrowing each pass; ia and ib keep the full domains for clamping.
            double a0 = ia.Min, a1 = ia.Max;
            double b0 = ib.Min, b1 = ib.Max;

            // The first pass must beat this starting value: the largest double when nearest, zero
            // when farthest.
            double f_value = b_nearest ? double.MaxValue : 0;
            bool b_found = false;
            // These are defaults for when no pass finds a pair; the false return then tells Mark
            // to draw nothing.
            t_a = ia.Min;
            t_b = ib.Min;

            for (int n = 0; n < MAX_DEPTH; n++)   // max depth
            {
                // Step between samples; e.g. a domain of 0 to 1 gives da = 1/30 ≈ 0.0333, with
                // samples at 0, 0.0333, …, 1.
                double da = (a1 - a0) / SAMPLES;
                double db = (b1 - b0) / SAMPLES;

                // A zero-length or reversed bracket cannot be sampled, so the best pair from
                // earlier passes, if any, is returned.
                if (da <= 0 || db <= 0)  return b_found;                           // degenerate bracket

                // Each pass restarts its own best from the initial value, so it finds the extreme
                // within this bracket only and can be compared with the previous pass.
                double pass_value = b_nearest ? double.MaxValue : 0;
                double pass_a = 0, pass_b = 0;
                bool pass_found = false;

                // The inclusive bound samples both bracket ends, giving 31 parameters per curve.
                for (int i = 0; i <= SAMPLES; i++)
                {
                    Point3d pa = a.PointAt(a0 + i * da);

                    for (int j = 0; j <= SAMPLES; j++)
                    {
                        double d = pa.DistanceTo(b.PointAt(b0 + j * db));

                        // The strict comparison keeps the first sample on ties. In farthest mode,
                        // a pass where every distance is zero finds nothing.
                        if (b_nearest ? d < pass_value : d > pass_value)
                        {
                            pass_value = d;
                            pass_a = a0 + i * da;
                            pass_b = b0 + j * db;
                            pass_found = true;
                        }
                    }
                }

                // keep the best pair of this pass
                if ( !pass_found )  return b_found; 
                b_found = true;
                // Clamping keeps the reported parameters inside the full domains.
                t_a = Clamp(pass_a, ia.Min, ia.Max);
                t_b = Clamp(pass_b, ib.Min, ib.Max);

                // f improved less than f_settle — done
                if(   n > 0 
                   && Math.Abs(pass_value - f_value) < f_settle )  return true;

                // The first pass is never tested for settling, because f_value still holds the
                // starting value. From then on, each pass is compared with the one before.
                f_value = pass_value;

                // The next bracket spans one step either side of the best sample, clamped to the
                // domain. For example, best t = 0.4 with da ≈ 0.0333 gives 0.3667 to 0.4333. Near
                // a domain end the clamp cuts the bracket short.
                a0 = Clamp(pass_a - da, ia.Min, ia.Max);
                a1 = Clamp(pass_a + da, ia.Min, ia.Max);
                b0 = Clamp(pass_b - db, ib.Min, ib.Max);
                b1 = Clamp(pass_b + db, ib.Min, ib.Max);
            }

            // Reached after MAX_DEPTH passes without settling, and the latest pass best is
            // returned.
            return b_found;
        }

        /// <summary>
        /// Limits a value to the range f_low to f_high; callers pass Interval.Min and Max, which
        /// are ordered.
        /// </summary>
        static double Clamp(double f_value, double f_low, double f_high) {
            if (f_value < f_low )  return f_low;
            if (f_value > f_high)  return f_high;
            return f_value;
        }

        
        #region [Localize]
        private readonly Localizer L = Localizer.Create();

        private void RegisterLocalization()
        {
            // Keys are the literal texts passed to L.STR, and each maps culture names to that
            // culture's text.
            L.RegSTR("Select first", new (string, string)[]
            {
                ( "en-US", "Select first curve to test." ),
                ( "ko-KR", "첫번째 커브를 선택하세요." ),
                ( "ja-JP", "テストする 1 本目のカーブを選択。" ),
                ( "zh-CN", "选择要测试的第一条曲线。" ),
                ( "zh-TW", "選取要測試的第一條曲線。" ),
                ( "fr-FR", "Sélectionnez la première courbe à tester." ),
                ( "de-DE", "Erste zu prüfende Kurve wählen." ),
                ( "it-IT", "Seleziona la prima curva da testare." ),
                ( "es-ES", "Seleccione la primera curva que probar." ),
                ( "cs-CZ", "Vyberte první křivku k testu." ),
                ( "pl-PL", "Wybierz pierwszą krzywą do testu." ),
                ( "pt-PT", "Selecione a primeira curva a testar." ),
                ( "pt-BR", "Selecione a primeira curva a testar." ),
                ( "ru-RU", "Выберите первую кривую для проверки." )
            });
            L.RegSTR("Select second", new (string, string)[]
            {
                ( "en-US", "Select second curve to test." ),
                ( "ko-KR", "두번째 커브를 선택하세요." ),
                ( "ja-JP", "テストする 2 本目のカーブを選択。" ),
                ( "zh-CN", "选择要测试的第二条曲线。" ),
                ( "zh-TW", "選取要測試的第二條曲線。" ),
                ( "fr-FR", "Sélectionnez la deuxième courbe à tester." ),
                ( "de-DE", "Zweite zu prüfende Kurve wählen." ),
                ( "it-IT", "Seleziona la seconda curva da testare." ),
                ( "es-ES", "Seleccione la segunda curva que probar." ),
                ( "cs-CZ", "Vyberte druhou křivku k testu." ),
                ( "pl-PL", "Wybierz drugą krzywą do testu." ),
                ( "pt-PT", "Selecione a segunda curva a testar." ),
                ( "pt-BR", "Selecione a segunda curva a testar." ),
                ( "ru-RU", "Выберите вторую кривую для проверки." )
            });
            // The min and max entries are format strings whose {0} receives the rounded distance
            // in Mark.
            L.RegSTR("Min Distance {0}", new (string, string)[]
            {
                ( "en-US", "Min Distance : {0}" ),
                ( "ko-KR", "최소 거리 : {0}" ),
                ( "ja-JP", "最小距離 : {0}" ),
                ( "zh-CN", "最小距离 : {0}" ),
                ( "zh-TW", "最小距離 : {0}" ),
                ( "fr-FR", "Distance min : {0}" ),
                ( "de-DE", "Min. Abstand : {0}" ),
                ( "it-IT", "Distanza min : {0}" ),
                ( "es-ES", "Distancia mín. : {0}" ),
                ( "cs-CZ", "Min. vzdálenost : {0}" ),
                ( "pl-PL", "Min. odległość : {0}" ),
                ( "pt-PT", "Distância mín. : {0}" ),
                ( "pt-BR", "Distância mín. : {0}" ),
                ( "ru-RU", "Мин. расстояние : {0}" )
            });
            L.RegSTR("Max Distance {0}", new (string, string)[]
            {
                ( "en-US", "Max Distance : {0}" ),
                ( "ko-KR", "최대 거리 : {0}" ),
                ( "ja-JP", "最大距離 : {0}" ),
                ( "zh-CN", "最大距离 : {0}" ),
                ( "zh-TW", "最大距離 : {0}" ),
                ( "fr-FR", "Distance max : {0}" ),
                ( "de-DE", "Max. Abstand : {0}" ),
                ( "it-IT", "Distanza max : {0}" ),
                ( "es-ES", "Distancia máx. : {0}" ),
                ( "cs-CZ", "Max. vzdálenost : {0}" ),
                ( "pl-PL", "Maks. odległość : {0}" ),
                ( "pt-PT", "Distância máx. : {0}" ),
                ( "pt-BR", "Distância máx. : {0}" ),
                ( "ru-RU", "Макс. расстояние : {0}" )
            });
        }
        #endregion
    }
}
