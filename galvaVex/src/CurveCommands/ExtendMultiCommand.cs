/*
 * Rhino command that extends many curves to a set of boundary objects in one run. RunCommand reads
 * the stored extension type from an ini file, then asks for boundary curves, surfaces or breps and
 * then for the curves. Both prompts share a Type option that updates the same value, and the type
 * is saved once both selections succeed. Each picked curve is extended at its end and then at its
 * start with the chosen style. It is replaced in the document when either extension produced a
 * valid curve.
 */
using System.Collections.Generic;
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;
using ZensaVan.Utilities;

namespace galvaVex.CurveCommands
{
    public class ExtendMultiCommand : Command
    {
        public ExtendMultiCommand()
        {
            // Instance refers to the most recently constructed command object.
            Instance = this;
            RegisterLocalization();
        }

        public static ExtendMultiCommand Instance { get; private set; }

        public override string EnglishName => "ExtendMulti";

        /// <summary>
        /// The order matches StyleOf (0 Line, 1 Arc, 2 Smooth), and the stored setting is an index
        /// into this array.
        /// </summary>
        static readonly string[] TYPES = { "Line", "Arc", "Smooth" };

        const string SECTION = "extendmulti";
        const string KEY_TYPE = "type";
        /// <summary>
        /// Localizer whose prompt strings are registered in the constructor and looked up by key
        /// with STR.
        /// </summary>
        readonly Localizer L = Localizer.Create();

        void RegisterLocalization()
        {
            L.RegSTR("Select boundary objects", new[]{
                ("en-US", "Select boundary objects"),
                ("ko-KR", "경계 개체들을 선택하세요"),
                ("ja-JP", "境界オブジェクトを選択"),
                ("zh-CN", "选择边界物件"),
                ("zh-TW", "選取邊界物件"),
                ("fr-FR", "Sélectionnez les objets limites"),
                ("de-DE", "Begrenzungsobjekte wählen"),
                ("it-IT", "Seleziona gli oggetti limite"),
                ("es-ES", "Seleccione los objetos límite"),
                ("cs-CZ", "Vyberte hraniční objekty"),
                ("pl-PL", "Wybierz obiekty graniczne"),
                ("pt-PT", "Selecione os objetos limite"),
                ("pt-BR", "Selecione os objetos limite"),
                ("ru-RU", "Выберите граничные объекты")
              });
            L.RegSTR("Select curves to extend", new[]{
                ("en-US", "Select curves to extend"),
                ("ko-KR", "연장할 커브들을 선택하세요"),
                ("ja-JP", "延長するカーブを選択"),
                ("zh-CN", "选择要延伸的曲线"),
                ("zh-TW", "選取要延伸的曲線"),
                ("fr-FR", "Sélectionnez les courbes à prolonger"),
                ("de-DE", "Kurven zum Verlängern wählen"),
                ("it-IT", "Seleziona le curve da estendere"),
                ("es-ES", "Seleccione las curvas que extender"),
                ("cs-CZ", "Vyberte křivky k prodloužení"),
                ("pl-PL", "Wybierz krzywe do wydłużenia"),
                ("pt-PT", "Selecione as curvas a estender"),
                ("pt-BR", "Selecione as curvas a estender"),
                ("ru-RU", "Выберите кривые для продления")
              });
        }

        /// <summary>
        /// The settings file in the galvaVex directory; the Type choice is stored there under
        /// section extendmulti, key type.
        /// </summary>
        static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!Utilities.LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            string fileName = IniPath;
            int type = UTL.GetSetting(fileName, SECTION, KEY_TYPE, 0);
            // An index outside the three types, such as one from an edited ini file, falls back to
            // Line.
            if (type < 0 || type >= TYPES.Length)
                type = 0;

            var boundaries = new List<GeometryBase>();
            // Boundaries may come from preselection. type is passed by reference, so a Type change
            // here carries into the curve prompt.
            var result = PickBoundaries(L.STR("Select boundary objects"), ObjectType.Curve | ObjectType.Surface | ObjectType.Brep, true, ref type, boundaries);
            if (result != Result.Success)
                return result;
            if (boundaries.Count == 0)
                return Result.Nothing;

            var curves = new List<ObjRef>();
            result = PickCurves(L.STR("Select curves to extend"), ref type, curves);
            if (result != Result.Success)
                return result;
            if (curves.Count == 0)
                return Result.Nothing;

            // The type is saved only after both prompts succeed, so a cancel leaves the stored
            // type as it was.
            UTL.SaveSetting(fileName, SECTION, KEY_TYPE, type);

            var style = StyleOf(type);
            // Redraw is off during the replacements and is turned back on with a single redraw at
            // the end.
            doc.Views.RedrawEnabled = false;
            foreach (var curve_ref in curves)
            {
                var curve = curve_ref.Curve();
                if (curve == null)
                    continue;

                // Extend returns null when a side cannot reach a boundary, and the fallback keeps
                // the other side's result. The start is extended on the already end-extended
                // curve.
                var extended = curve.Extend(CurveEnd.End, style, boundaries) ?? curve;
                extended = extended.Extend(CurveEnd.Start, style, boundaries) ?? extended;

                // extended is still the original object only when both sides failed, and in that
                // case nothing is replaced.
                if (!ReferenceEquals(extended, curve) && extended.IsValid)
                    doc.Objects.Replace(curve_ref, extended);
            }
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }

        /// <summary>
        /// Any index other than 1 or 2 gives Line.
        /// </summary>
        static CurveExtensionStyle StyleOf(int n_type)
        {
            switch (n_type)
            {
                case 1:
                    return CurveExtensionStyle.Arc;
                case 2:
                    return CurveExtensionStyle.Smooth;
                default:
                    return CurveExtensionStyle.Line;
            }
        }

        static Result PickBoundaries(string s_prompt, ObjectType filter, bool b_allowPreSelect, ref int n_type, List<GeometryBase> v_geometry)
        {
            var go = new GetObject();
            go.SetCommandPrompt(s_prompt);
            go.GeometryFilter = filter;
            go.SubObjectSelect = false;
            if (!b_allowPreSelect)
                go.EnablePreSelect(false, true);

            int i_type = go.AddOptionList("Type", TYPES, n_type);

            GetResult get_rc;
            while (true)
            {
                // Requires at least one object, with no upper limit.
                get_rc = go.GetMultiple(1, 0);

                // A cancel or any other non-success result ends the prompt with that result.
                if (go.CommandResult() != Result.Success)
                    return go.CommandResult();

                // An option click updates the type and prompts again; any other result leaves the
                // loop.
                if (get_rc != GetResult.Option)
                    break;

                if (go.OptionIndex() == i_type)
                    n_type = go.Option().CurrentListOptionIndex;
            }

            // Any result other than an object selection returns Cancel.
            if (get_rc != GetResult.Object)
                return Result.Cancel;

            foreach (var objRef in go.Objects())
            {
                // Objects without geometry are skipped, so the list can end up shorter than the
                // selection.
                var g = objRef.Geometry();
                if (g != null)
                    v_geometry.Add(g);
            }

            return Result.Success;
        }

        static Result PickCurves(string s_prompt, ref int n_type, List<ObjRef> v_curves)
        {
            var go = new GetObject();
            go.SetCommandPrompt(s_prompt);
            go.GeometryFilter = ObjectType.Curve;
            go.SubObjectSelect = false;
            // Preselected objects are not used, so the curves must be picked at this prompt.
            go.EnablePreSelect(false, true);

            int i_type = go.AddOptionList("Type", TYPES, n_type);

            GetResult get_rc;
            while (true)
            {
                get_rc = go.GetMultiple(1, 0);

                if (go.CommandResult() != Result.Success)
                    return go.CommandResult();

                if (get_rc != GetResult.Option)
                    break;

                if (go.OptionIndex() == i_type)
                    n_type = go.Option().CurrentListOptionIndex;
            }

            if (get_rc != GetResult.Object)
                return Result.Cancel;

            // ObjRefs are kept, so RunCommand can replace the picked objects in the document.
            v_curves.AddRange(go.Objects());

            return Result.Success;
        }
    }
}
