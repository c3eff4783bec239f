/*
 * Lengthens extrusions so their straight path reaches picked boundary objects. Boundaries are
 * gathered first and each reduced to a Brep by AsBrep. Extrusions are picked next, and for each
 * one the segment from path start to path end is extended at both ends, as a line, up to the
 * boundaries. When either end moves, a duplicate with the new path and the profile's Y axis as up
 * replaces the original object, with redraw held off until every extrusion is done.
 */
using galvaVex.Utilities;
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;

#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

namespace galvaVex.SolidCommands
{
    public class ExtendExtrusionsCommand : Command
    {
        /// <summary>
        /// Holds the prompts registered in RegisterLocalization; RunCommand looks them up by the
        /// same keys, such as "Select boundaries".
        /// </summary>
        readonly Localizer L = Localizer.Create();

        void RegisterLocalization()
        {
            L.RegSTR("Select boundaries", [
                ("en-US", "Select boundaries"),
                ("ko-KR", "경계 선택"),
                ("ja-JP", "境界を選択"),
                ("zh-CN", "选择边界"),
                ("zh-TW", "選取邊界"),
                ("fr-FR", "Sélectionnez les limites"),
                ("de-DE", "Grenzen wählen"),
                ("it-IT", "Selezionare i contorni"),
                ("es-ES", "Seleccione los límites"),
                ("cs-CZ", "Vyberte hranice"),
                ("pl-PL", "Wybierz granice"),
                ("pt-PT", "Selecione os limites"),
                ("pt-BR", "Selecione os limites"),
                ("ru-RU", "Выберите границы"),]);
            L.RegSTR("Select extrusions", [
                ("en-US", "Select extrusions to extend"),
                ("ko-KR", "연장할 돌출 개체 선택"),
                ("ja-JP", "延長する押し出しを選択"),
                ("zh-CN", "选择要延伸的挤出物件"),
                ("zh-TW", "選取要延伸的擠出物件"),
                ("fr-FR", "Sélectionnez les extrusions à prolonger"),
                ("de-DE", "Zu verlängernde Extrusionen wählen"),
                ("it-IT", "Selezionare le estrusioni da estendere"),
                ("es-ES", "Seleccione las extrusiones a extender"),
                ("cs-CZ", "Vyberte vytažení k prodloužení"),
                ("pl-PL", "Wybierz wyciągnięcia do wydłużenia"),
                ("pt-PT", "Selecione as extrusões a estender"),
                ("pt-BR", "Selecione as extrusões a estender"),
                ("ru-RU", "Выберите выдавливания для удлинения"),]);

        }

        /// <summary>
        /// Registers the prompt strings when the command is constructed, before any run reads them.
        /// </summary>
        public ExtendExtrusionsCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        /// <summary>Instance of the command class, set in the constructor.</summary>
        public static ExtendExtrusionsCommand Instance { get; private set; }

        /// <summary>Name of the command as it appears in the Rhino command list.</summary>
        public override string EnglishName => "ExtendExtrusions";



        /// <summary>
        /// Picks boundary objects then extrusions, and extends each extrusion's
        /// path ends along its path direction up to the boundaries.
        /// </summary>
        /// <param name="doc">The Rhino document.</param>
        /// <param name="mode">The run mode.</param>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // A failed license check ends the command before any prompt is shown.
            if (!LicenseValidator.ValidateOrPromptUser()) { return Result.Cancel; }

            var goBoundaries = new GetObject();
            goBoundaries.SetCommandPrompt(L.STR("Select boundaries"));
            goBoundaries.GeometryFilter = ObjectType.Brep | ObjectType.Surface
                | ObjectType.SubD | ObjectType.Extrusion;
            // At least one object must be picked, with no upper limit; an escape or other
            // non-success result is passed back unchanged.
            goBoundaries.GetMultiple(1, 0);
            if (goBoundaries.CommandResult() != Result.Success) { return goBoundaries.CommandResult(); }

            var boundaries = new List<GeometryBase>();
            foreach (var objRef in goBoundaries.Objects())
            {
                var brep = AsBrep(objRef);
                if (brep is not null) { boundaries.Add(brep); }
            }
            // Picks that AsBrep cannot turn into a Brep are dropped, and the command ends with
            // Nothing if none remain.
            if (boundaries.Count == 0) { return Result.Nothing; }

            var goExtrusions = new GetObject();
            goExtrusions.SetCommandPrompt(L.STR("Select extrusions"));
            goExtrusions.GeometryFilter = ObjectType.Extrusion;
            // Preselected objects are not taken as extrusions, so the boundary selection still
            // active in the document is not reused here.
            goExtrusions.EnablePreSelect(false, true);
            goExtrusions.GetMultiple(1, 0);
            if (goExtrusions.CommandResult() != Result.Success) { return goExtrusions.CommandResult(); }

            // Copy refs before replacing—replacing changes what the live selection means.
            var refs = new List<ObjRef>(goExtrusions.Objects());

            doc.Views.RedrawEnabled = false;
            foreach (var objRef in refs)
            {
                var ex = objRef.Geometry() as Extrusion;
                if (ex is null) { continue; }

                var a = ex.PathStart;
                var b = ex.PathEnd;
                // A path this short has no direction to extend along, so the extrusion is left as
                // it is.
                if (a.DistanceTo(b) <= RhinoMath.ZeroTolerance) { continue; }  // zero-length path, no direction

                // Extend each end in its own pass.
                var axis = new LineCurve(a, b);
                // Extend returns null when that end reaches no boundary, and the ?? keeps the
                // current curve so the other end still gets its pass. For example, with a path
                // from (0,0,0) to (10,0,0) and a boundary only at x = 14, the start stays put and
                // the end moves to (14,0,0).
                Curve curve = axis.Extend(CurveEnd.Start, CurveExtensionStyle.Line, boundaries)
                    ?? axis;
                curve = curve.Extend(CurveEnd.End, CurveExtensionStyle.Line, boundaries)
                    ?? curve;

                var ns = curve.PointAtStart;
                var ne = curve.PointAtEnd;
                // When neither end moved, the extrusion is left untouched rather than replaced
                // with an identical copy.
                if (ns.DistanceTo(a) <= RhinoMath.ZeroTolerance && ne.DistanceTo(b) <= RhinoMath.ZeroTolerance) { continue; }

                var copy = ex.Duplicate() as Extrusion;
                if (copy is null) { continue; }
                // The up vector comes from the profile plane at the path start, so the profile
                // keeps its turn about the new path; if SetPathAndUp fails, the original stays in
                // the document.
                if (copy.SetPathAndUp(ns, ne, copy.GetProfilePlane(0.0).YAxis))
                {
                    doc.Objects.Replace(objRef, copy);
                }
            }
            // Drawing is turned back on after the loop; no path out of the loop returns early, so
            // it is always restored.
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }

        /// <summary>
        /// An object reduced to a Brep: a Brep or polysurface is used as is, a SubD
        /// is converted, and an extrusion or surface is wrapped.
        /// </summary>
        /// <param name="objRef">The picked object.</param>
        /// <returns>The Brep, or null if the object is not something a Brep can stand for.</returns>
        static Brep? AsBrep(ObjRef objRef)
        {
            // A Brep that objRef.Brep() already provides is returned directly, before the SubD and
            // extrusion checks.
            var brep = objRef.Brep();
            if (brep is not null) { return brep; }

            if (objRef.Geometry() is SubD sub)
            {
                return sub.ToBrep(SubDToBrepOptions.DefaultPacked);
            }
            if (objRef.Geometry() is Extrusion ex)
            {
                return ex.ToBrep();
            }

            // Last case: a bare surface is made into a one-face Brep; anything else gives null,
            // which the caller skips.
            var surface = objRef.Surface();
            return surface is not null ? Brep.CreateFromSurface(surface) : null;
        }
    }
}
