/*
 * Converts picked polylines into smoothed curves: each polyline is split where it turns sharply
 * and every piece is rebuilt as a curve, using settings from a dialog. OnlyPolylines restricts the
 * pick, and RunCommand gathers the polylines and their object references into two parallel lists.
 * PolylineSplitter.Split then cuts each polyline by the dialog's limit, and
 * PolylineSplitter.Smoothed rebuilds each piece. New curves take the source's attributes and are
 * left selected. A source is removed only when the dialog asks for it and at least one curve
 * replaced it.
 */
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using ZensaVan.Localization;
using System;
using System.Collections.Generic;

namespace galvaVex.CurveCommands
{
    ///<summary>
    ///Split a polyline where the turn angle meets UI threshold, then smooth each part.
    ///</summary>   
    public class PolylineSplit2CrvsCommand : Command
    {
        #region [Localize]
        private readonly Localizer L = Localizer.Create();

        private void RegisterLocalization()
        {
            // Keys are the literal texts later passed to L.STR, each mapped to culture names and
            // translations.
            L.RegSTR("Select polylines", new (string, string)[]
            {
                ( "en-US", "Select polylines to convert curves" ),
                ( "ko-KR", "커브로 변환할 폴리라인들을 선택하세요" ),
                ( "ja-JP", "カーブに変換するポリラインを選択" ),
                ( "zh-CN", "选择要转换为曲线的多段线" ),
                ( "zh-TW", "選取要轉換為曲線的多重線" ),
                ( "fr-FR", "Sélectionnez les polylignes à convertir en courbes" ),
                ( "de-DE", "Polylinien zur Umwandlung in Kurven wählen" ),
                ( "it-IT", "Seleziona le polilinee da convertire in curve" ),
                ( "es-ES", "Seleccione las polilíneas que convertir en curvas" ),
                ( "cs-CZ", "Vyberte polyčáry k převodu na křivky" ),
                ( "pl-PL", "Wybierz polilinie do zamiany na krzywe" ),
                ( "pt-PT", "Selecione as polilinhas a converter em curvas" ),
                ( "pt-BR", "Selecione as polilinhas a converter em curvas" ),
                ( "ru-RU", "Выберите полилинии для преобразования в кривые" )
            });
            L.RegSTR("No polyline", new (string, string)[]
            {
                ( "en-US", "No polyline in document" ),
                ( "ko-KR", "문서에 폴리라인이 없습니다." ),
                ( "ja-JP", "ドキュメントにポリラインがありません" ),
                ( "zh-CN", "文档中没有多段线" ),
                ( "zh-TW", "文件中沒有多重線" ),
                ( "fr-FR", "Aucune polyligne dans le document" ),
                ( "de-DE", "Keine Polylinie im Dokument" ),
                ( "it-IT", "Nessuna polilinea nel documento" ),
                ( "es-ES", "No hay polilíneas en el documento" ),
                ( "cs-CZ", "V dokumentu není žádná polyčára" ),
                ( "pl-PL", "W dokumencie nie ma polilinii" ),
                ( "pt-PT", "Nenhuma polilinha no documento" ),
                ( "pt-BR", "Nenhuma polilinha no documento" ),
                ( "ru-RU", "В документе нет полилиний" )
            });
        }
        #endregion

        /// <summary>
        /// Registers the strings at construction so L.STR finds them when the command runs.
        /// </summary>
        public PolylineSplit2CrvsCommand( ) { Instance = this; RegisterLocalization(); }

        ///<summary>The only instance of the PolylineSplit2Crvs command.</summary>
        public static PolylineSplit2CrvsCommand Instance { get; private set; }

        public override string EnglishName => "PolylineSplit2Crvs";

        protected override Result RunCommand( RhinoDoc doc, RunMode mode ) {
            if ( !LicenseValidator.ValidateOrPromptUser() )
                return Result.Cancel;

            // 1) pick polylines only
            var go       = new OnlyPolylines();
            go.SetCommandPrompt(L.STR("Select polylines"));
            // Only whole curve objects can be picked, and OnlyPolylines then narrows the pick
            // further.
            go.GeometryFilter    = ObjectType.Curve;
            go.SubObjectSelect   = false;
            // Requires at least one object, with no upper limit.
            go.GetMultiple(1, 0);

            if (go.CommandResult() != Result.Success) return go.CommandResult();

            // 2) convert to polylines
            List<Polyline> polylines  = new();
            List<ObjRef>   ogiobjects = new();

            // polylines and ogiobjects grow together, so index i in one always matches index i in
            // the other; the loop at the end relies on this.
            for ( int i = 0; i < go.ObjectCount; i++ ) {
                var curve = go.Object(i).Curve();
                if ( curve != null && curve.TryGetPolyline(out var upolyline ) ) {
                polylines.Add(upolyline);
                ogiobjects.Add(go.Object(i));
                }
            }
            // Reached when none of the picked curves yields a polyline.
            if ( polylines.Count == 0 ) {
                RhinoApp.WriteLine(L.STR("No polyline"));
                return Result.Nothing;
            }

            // 3) UI
            double angle_unit_to_radians = doc.ModelAngleToleranceRadians;
            var dlg = new PolylineSplit2CrvsDialog(polylines,
                                          doc.ModelAbsoluteTolerance,
                                          angle_unit_to_radians,
                                          ToleranceDigits.Of(doc));
            // A false answer from the dialog cancels before anything in the document changes.
            if ( !dlg.Ask(doc) )
                return Result.Cancel;

            // 4) split → smooth → add
            doc.Objects.UnselectAll();
            doc.Views.RedrawEnabled = false;
            int n_new = 0;

            for ( int i = 0; i < polylines.Count; i++ ) {
                RhinoObject obj  = ogiobjects[i].Object();
                // Duplicating the source attributes gives the new curves the source's layer, color
                // and other properties without altering the original's. Default attributes are
                // used when the object can no longer be found.
                ObjectAttributes attr  = obj != null ? obj.Attributes.Duplicate()
                                                     : doc.CreateDefaultAttributes();

                var pieces = PolylineSplitter.Split(polylines[i], dlg.Limit);
                // n_before records the running count, so the deletion check can tell whether this
                // polyline produced any curve.
                int n_before = n_new;
                foreach ( var seg in pieces ) {
                    // smooth each piece
                    var sm_curve = PolylineSplitter.Smoothed(
                                       seg, dlg.Kind, dlg.Degree,
                                       dlg.Points, dlg.Tolerance, angle_unit_to_radians);
                    // A piece that Smoothed cannot rebuild is skipped, and the other pieces are
                    // still added.
                    if ( sm_curve == null ) continue;

                    Guid id = doc.Objects.AddCurve(sm_curve, attr);
                    // Each new curve is selected, and only successful additions count toward
                    // n_new.
                    if ( id != Guid.Empty ) { doc.Objects.Select(id); n_new++; }
                }
                // The original is deleted only after all its pieces have been added; it is kept
                // when none of its pieces produced a curve.
                if ( dlg.DeleteInput && n_new > n_before )
                    doc.Objects.Delete(ogiobjects[i], true);
            }

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();
            // Nothing is reported when every piece failed.
            return n_new > 0 ? Result.Success : Result.Nothing;
        }
        /// <summary>
        /// Accepts only non-PolyCurve curves that convert to a polyline with more than two
        /// vertices, so at least two segments and one corner. A single straight line gives Count 2
        /// and is rejected.
        /// </summary>
        private class OnlyPolylines : GetObject {
            public override bool CustomGeometryFilter(RhinoObject obj, GeometryBase geometry, ComponentIndex index) {
                if (geometry is not Curve curve || curve is PolyCurve)
                    return false;
                return curve.TryGetPolyline(out var pl) && pl.Count > 2;
            }
        }
    }
}
