/*
 * Builds block definitions from the figures in LookAtDefaultData. For each figure whose full block
 * name is not yet in the document, BuildCurve turns every stored outline into a cubic NURBS curve.
 * The curves are scaled from millimeters into the model's units and filled into planar breps, and
 * the breps are added together as one block definition based at the origin. Figures that already
 * exist, or that yield no usable curve or brep, are skipped, so running the command again only
 * adds what is missing.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Globalization;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using ZensaVan.Localization;

namespace galvaVex.LookAtCommands
{
    /// <summary>
    /// Creates the default LookAt block definitions in the current document
    /// from embedded data, skipping any that already exist.
    /// </summary>
    public class LookAtLoadDefaultCommand : Command
    {
        private readonly Localizer L = Localizer.Create();

        /// <summary>
        /// Records itself in Instance and registers its strings before any RunCommand call can look
        /// them up.
        /// </summary>
        public LookAtLoadDefaultCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static LookAtLoadDefaultCommand Instance
        {
            get; private set;
        }

        public override string EnglishName
        {
            get { return "LookAtLoadDefault"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!Utilities.LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            // Factor from millimeters to the document's unit system, so the embedded coordinates
            // are read as millimeters: a centimeter model gives 0.1, a meter model gives 0.001,
            // and a millimeter model gives 1, which leaves the curves unchanged.
            double scale = RhinoMath.UnitScale(UnitSystem.Millimeters, doc.ModelUnitSystem);
            Transform normalize = Transform.Scale(Point3d.Origin, scale);
            double tol = doc.ModelAbsoluteTolerance;

            // Redraw is held off while definitions are added and switched back on after the loop.
            // Every skip inside the loop uses continue, so each normal pass reaches the re-enable.
            doc.Views.RedrawEnabled = false;
            foreach (LookAtDefaultData.Figure figure in LookAtDefaultData.FIGURES)
            {
                string blockName = LookAtBlocks.FullName(figure.Name);
                // An existing definition with the same name is reported and left untouched, never
                // replaced.
                if (doc.InstanceDefinitions.Find(blockName) != null)
                {
                    RhinoApp.WriteLine(L.STR("{0} already exists", blockName));
                    continue;
                }

                List<Curve> outlines = new List<Curve>();
                foreach (LookAtDefaultData.Outline outline in figure.Outlines)
                {
                    Curve crv = BuildCurve(outline);
                    // An outline that BuildCurve rejects is dropped, and the figure is still built
                    // from its remaining curves; a figure with no usable outline adds nothing and
                    // prints nothing.
                    if (crv == null)
                        continue;
                    crv.Transform(normalize);
                    outlines.Add(crv);
                }
                if (outlines.Count == 0)
                    continue;

                // Fills the coplanar curves into planar breps, possibly several per figure. A null
                // or empty result means no region could be formed, and the figure is skipped
                // without a message.
                Brep[] trims = Brep.CreatePlanarBreps(outlines, tol);
                if (trims == null || trims.Length == 0)
                    continue;

                // geometry and attributes stay index-aligned, so InstanceDefinitions.Add pairs the
                // i-th brep with the i-th attributes.
                List<GeometryBase> geometry = new List<GeometryBase>();
                List<ObjectAttributes> attributes = new List<ObjectAttributes>();
                foreach (Brep trim in trims)
                {
                    geometry.Add(trim);
                    ObjectAttributes attr = doc.CreateDefaultAttributes();
                    attr.Name = figure.Name;
                    // -1 turns off isocurve display, so only the brep edges are drawn.
                    attr.WireDensity = -1;
                    attributes.Add(attr);
                }

                // A negative index means the definition was not added, and nothing is printed in
                // that case.
                if (doc.InstanceDefinitions.Add(blockName, "", Point3d.Origin, geometry, attributes) >= 0)
                    RhinoApp.WriteLine(L.STR("{0} added", blockName));
            }
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }

        /// <summary>
        /// Reconstructs one cubic, non-rational NURBS outline
        /// from its stored control points and knots. Points are parsed with
        /// InvariantCulture and the count/knot checks prevent an out-of-range
        /// knot index when a knot string is shorter than the points imply.
        /// </summary>
        private static Curve BuildCurve(LookAtDefaultData.Outline outline)
        {
            // Points are space-separated "x,y,z" triples. A token without exactly three comma
            // parts rejects the whole outline, while a number that does not parse throws
            // FormatException from double.Parse.
            string[] pts = outline.Points.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            List<Point3d> coords = new List<Point3d>(pts.Length);
            foreach (string p in pts)
            {
                string[] xyz = p.Split(',');
                if (xyz.Length != 3)
                    return null;
                coords.Add(new Point3d(
                    double.Parse(xyz[0], CultureInfo.InvariantCulture),
                    double.Parse(xyz[1], CultureInfo.InvariantCulture),
                    double.Parse(xyz[2], CultureInfo.InvariantCulture)));
            }

            string[] knotStrings = outline.Knots.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            const int degree = 3;
            // A cubic curve needs at least four control points.
            if (coords.Count < degree + 1)
                return null;
            // Rhino stores control-point count plus degree minus one knots: 4 points need 6 knots
            // (such as 0,0,0,1,1,1), and 7 points need 9.
            if (knotStrings.Length != coords.Count + degree - 1)
                return null;

            // Dimension 3, non-rational, order degree + 1 = 4. The constructor sizes the point and
            // knot arrays that are filled below.
            NurbsCurve nc = new NurbsCurve(3, false, degree + 1, coords.Count);
            for (int i = 0; i < coords.Count; i++)
                nc.Points.SetPoint(i, coords[i]);
            for (int i = 0; i < knotStrings.Length; i++)
                nc.Knots[i] = double.Parse(knotStrings[i], CultureInfo.InvariantCulture);

            // A curve that fails Rhino's validity check, for instance one with decreasing knots,
            // yields null, and the caller skips that outline.
            return nc.IsValid ? nc : null;
        }

        /// <summary>
        /// Registers per-culture text for each key used with L.STR; the {0} placeholder receives
        /// the block name.
        /// </summary>
        private void RegisterLocalization()
        {
            L.RegSTR("{0} added", new[] {
                ("en-US", "{0} added."),
                ("ko-KR", "{0} 추가되었습니다."),
                ("ja-JP", "{0} を追加しました。"),
                ("zh-CN", "已添加 {0}。"),        // Simplified Chinese
                ("zh-TW", "已加入 {0}。"),        // Traditional Chinese
                ("fr-FR", "{0} ajouté."),         // French
                ("de-DE", "{0} hinzugefügt."),    // German
                ("it-IT", "{0} aggiunto."),       // Italian
                ("es-ES", "{0} añadido."),        // Spanish
                ("cs-CZ", "{0} přidáno."),        // Czech
                ("pl-PL", "Dodano {0}."),         // Polish
                ("pt-PT", "{0} adicionado."),     // Portuguese (Portugal)
                ("pt-BR", "{0} adicionado."),     // Portuguese (Brazil)
                ("ru-RU", "{0} добавлено.")       // Russian
            });
            L.RegSTR("{0} already exists", new[] {
                ("en-US", "{0} already exsist in the document."),
                ("ko-KR", "{0}이 이미 문서에 있습니다."),
                ("ja-JP", "{0} は既にドキュメント内にあります。"),
                ("zh-CN", "{0} 已存在于文档中。"),       // Simplified Chinese
                ("zh-TW", "{0} 已存在於文件中。"),       // Traditional Chinese
                ("fr-FR", "{0} existe déjà dans le document."),       // French
                ("de-DE", "{0} ist im Dokument bereits vorhanden."),  // German
                ("it-IT", "{0} esiste già nel documento."),           // Italian
                ("es-ES", "{0} ya existe en el documento."),          // Spanish
                ("cs-CZ", "{0} již v dokumentu existuje."),           // Czech
                ("pl-PL", "{0} już istnieje w dokumencie."),          // Polish
                ("pt-PT", "{0} já existe no documento."),             // Portuguese (Portugal)
                ("pt-BR", "{0} já existe no documento."),             // Portuguese (Brazil)
                ("ru-RU", "{0} уже есть в документе.")                // Russian
            });
        }
    }
}
