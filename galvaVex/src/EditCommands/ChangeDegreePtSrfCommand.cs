/*
 * Rebuilds selected surfaces at new U and V degrees, working on the rows and columns of their
 * control-point grid. RunCommand scans the selection for the degree range in each direction and
 * asks for the U degree and then the V degree in two integer prompts. It then replaces each
 * eligible surface with the rebuilt one. ChangeDegreeSrf turns every row and column of control
 * points into a curve carrying the surface's knots and rebuilds it through ChangeDegreeCrv. It
 * then builds a new surface that takes its control points from the U-direction curves and its V
 * point count, V degree and V knots from the first V-direction curve. ChangeDegreeCrv falls back
 * to lower degrees, and finally to its input, when no curve can be created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Input;
using Rhino.Input.Custom;
using galvaVex.Utilities;

namespace galvaVex.EditCommands
{
    /// <summary>
    /// Rhino command whose static Instance is set to the object its constructor builds.
    /// </summary>
    public class ChangeDegreePtSrfCommand : Command
    {
        /// <summary>
        /// Registers the selection prompt plus a single-value and a range prompt for each
        /// direction; every key is also its en-US text.
        /// </summary>
        void RegisterLocalization()
        {
            L.RegSTR("Select surfaces to change degree", ("en-US", "Select surfaces to change degree"),
                ("ko-KR", "차수를 변경할 서피스를 선택하세요"),
                ("ja-JP","次数を変更するサーフェスを選択"),
                ("zh-CN","选择要更改阶数的曲面"),
                ("zh-TW","選取要變更階數的曲面"),
                ("fr-FR","Sélectionnez les surfaces dont changer le degré"),
                ("de-DE","Flächen zum Ändern des Grads wählen"),
                ("it-IT","Selezionare le superfici di cui cambiare il grado"),
                ("es-ES","Seleccione las superficies cuyo grado cambiar"),
                ("cs-CZ","Vyberte plochy ke změně stupně"),
                ("pl-PL","Wybierz powierzchnie do zmiany stopnia"),
                ("pt-PT","Selecione as superfícies para alterar o grau"),
                ("pt-BR","Selecione as superfícies para alterar o grau"),
                ("ru-RU","Выберите поверхности для смены степени")
            );
            L.RegSTR("New U degree(current degree is {0})", ("en-US", "New U degree(current degree is {0})"),
                ("ko-KR", "새로운 U차수(현재 차수: {0})"),
                ("ja-JP","新しいU次数 (現在の次数: {0})"),
                ("zh-CN","新 U 阶数 (当前阶数为 {0})"),
                ("zh-TW","新 U 階數 (目前階數為 {0})"),
                ("fr-FR","Nouveau degré U (le degré actuel est {0})"),
                ("de-DE","Neuer U-Grad (aktueller Grad ist {0})"),
                ("it-IT","Nuovo grado U (il grado attuale è {0})"),
                ("es-ES","Nuevo grado U (el grado actual es {0})"),
                ("cs-CZ","Nový stupeň U (aktuální stupeň je {0})"),
                ("pl-PL","Nowy stopień U (bieżący stopień to {0})"),
                ("pt-PT","Novo grau U (o grau atual é {0})"),
                ("pt-BR","Novo grau U (o grau atual é {0})"),
                ("ru-RU","Новая степень по U (текущая степень: {0})")
            );
            L.RegSTR("New U degree(current degree is {0} to {1})", ("en-US", "New U degree(current degree is {0} to {1})"),
                ("ko-KR", "새로운 U차수(현재 차수: {0}~{1})"),
                ("ja-JP","新しいU次数 (現在の次数: {0}～{1})"),
                ("zh-CN","新 U 阶数 (当前阶数为 {0} 到 {1})"),
                ("zh-TW","新 U 階數 (目前階數為 {0} 到 {1})"),
                ("fr-FR","Nouveau degré U (les degrés actuels vont de {0} à {1})"),
                ("de-DE","Neuer U-Grad (aktuelle Grade: {0} bis {1})"),
                ("it-IT","Nuovo grado U (i gradi attuali vanno da {0} a {1})"),
                ("es-ES","Nuevo grado U (los grados actuales van de {0} a {1})"),
                ("cs-CZ","Nový stupeň U (aktuální stupně: {0} až {1})"),
                ("pl-PL","Nowy stopień U (bieżące stopnie: od {0} do {1})"),
                ("pt-PT","Novo grau U (os graus atuais vão de {0} a {1})"),
                ("pt-BR","Novo grau U (os graus atuais vão de {0} a {1})"),
                ("ru-RU","Новая степень по U (текущие степени: от {0} до {1})")
            );
            L.RegSTR("New V degree(current degree is {0})", ("en-US", "New V degree(current degree is {0})"),
                ("ko-KR", "새로운 V차수(현재 차수: {0})"),
                ("ja-JP","新しいV次数 (現在の次数: {0})"),
                ("zh-CN","新 V 阶数 (当前阶数为 {0})"),
                ("zh-TW","新 V 階數 (目前階數為 {0})"),
                ("fr-FR","Nouveau degré V (le degré actuel est {0})"),
                ("de-DE","Neuer V-Grad (aktueller Grad ist {0})"),
                ("it-IT","Nuovo grado V (il grado attuale è {0})"),
                ("es-ES","Nuevo grado V (el grado actual es {0})"),
                ("cs-CZ","Nový stupeň V (aktuální stupeň je {0})"),
                ("pl-PL","Nowy stopień V (bieżący stopień to {0})"),
                ("pt-PT","Novo grau V (o grau atual é {0})"),
                ("pt-BR","Novo grau V (o grau atual é {0})"),
                ("ru-RU","Новая степень по V (текущая степень: {0})")
            );
            L.RegSTR("New V degree(current degree is {0} to {1})", ("en-US", "New V degree(current degree is {0} to {1})"),
                ("ko-KR", "새로운 V차수(현재 차수: {0}~{1})"),
                ("ja-JP","新しいV次数 (現在の次数: {0}～{1})"),
                ("zh-CN","新 V 阶数 (当前阶数为 {0} 到 {1})"),
                ("zh-TW","新 V 階數 (目前階數為 {0} 到 {1})"),
                ("fr-FR","Nouveau degré V (les degrés actuels vont de {0} à {1})"),
                ("de-DE","Neuer V-Grad (aktuelle Grade: {0} bis {1})"),
                ("it-IT","Nuovo grado V (i gradi attuali vanno da {0} a {1})"),
                ("es-ES","Nuevo grado V (los grados actuales van de {0} a {1})"),
                ("cs-CZ","Nový stupeň V (aktuální stupně: {0} až {1})"),
                ("pl-PL","Nowy stopień V (bieżące stopnie: od {0} do {1})"),
                ("pt-PT","Novo grau V (os graus atuais vão de {0} a {1})"),
                ("pt-BR","Novo grau V (os graus atuais vão de {0} a {1})"),
                ("ru-RU","Новая степень по V (текущие степени: от {0} до {1})")
            );
        }
        /// <summary>
        /// The field initializer runs before the constructor body, so RegisterLocalization can fill
        /// L.
        /// </summary>
        readonly ZensaVan.Localization.Localizer L = ZensaVan.Localization.Localizer.Create();
        public ChangeDegreePtSrfCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        ///<summary>The only instance of the ChangeDegreePtSrf command.</summary>
        public static ChangeDegreePtSrfCommand Instance
        {
            get; private set;
        }

        public override string EnglishName => "ChangeDegreePtSrf";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Returns Failure before any prompt when the license check does not pass.
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Failure;
            GetObject gc = new GetObject();
            gc.SetCommandPrompt(L.STR("Select surfaces to change degree"));
            // Only surfaces can be picked, at least one with no upper bound; a cancelled or failed
            // pick is returned as is.
            gc.GeometryFilter = Rhino.DocObjects.ObjectType.Surface; gc.GetMultiple(1, 0);
            if (gc.CommandResult() != Result.Success)
                return gc.CommandResult();
            // U (Degree(0)) and V (Degree(1)) ranges are tracked separately; min starts at 12 and
            // max at 0 so the first surface sets both, and U degrees 3 and 5 give the prompt "3 to
            // 5" with a default of 5.
            int min1 = 12; int max1 = 0;
            int min2 = 12; int max2 = 0;
            foreach (ObjRef op in gc.Objects())
            {
                Surface srf = op.Surface();
                int d1 = srf.Degree(0);
                int d2 = srf.Degree(1);
                if (d1 < min1) min1 = d1;
                if (d1 > max1) max1 = d1;
                if (d2 < min2) min2 = d2;
                if (d2 > max2) max2 = d2;
            }

            string s;
            if (min1 == max1)
                s = string.Format(L.STR("New U degree(current degree is {0})"), max1);
            else
                s = string.Format(L.STR("New U degree(current degree is {0} to {1})"), min1, max1);

            GetInteger gi = new GetInteger();
            gi.SetCommandPrompt(s);
            // Pressing Enter accepts the default, the highest current U degree; the true flags
            // make both limits strict in RhinoCommon, and any non-number result such as cancel
            // ends the command with Failure.
            gi.SetDefaultInteger(max1);
            gi.SetLowerLimit(1, true);
            gi.SetUpperLimit(11, true);
            if (gi.Get() != GetResult.Number)
                return Result.Failure;
            int du = gi.Number();

            // The V prompt is built the same way from min2 and max2 and is asked only after a U
            // degree has been given.
            if (min2 == max2)
                s = string.Format(L.STR("New V degree(current degree is {0})"), max2);
            else
                s = string.Format(L.STR("New V degree(current degree is {0} to {1})"), min2, max2);

            GetInteger gi1 = new GetInteger();
            gi1.SetCommandPrompt(s);
            gi1.SetDefaultInteger(max2);
            gi1.SetLowerLimit(1, true);
            gi1.SetUpperLimit(11, true);
            if (gi1.Get() != GetResult.Number)
                return Result.Failure;
            int dv = gi1.Number();

            // Drawing stays off while objects are replaced and is restored with a single redraw
            // after the loop.
            doc.Views.RedrawEnabled = false;
            foreach (ObjRef op in gc.Objects())
            {
                Surface srf = op.Surface();
                if (srf == null) continue;
                // Only a single untrimmed face can be replaced by the rebuilt surface as a whole.
                Brep brep0 = op.Brep();
                // When op.Brep() yields null, the reference is treated as a bare surface and kept.
                if (brep0 != null && (brep0.Faces.Count != 1 || !brep0.Faces[0].IsSurface)) continue;

                // The rebuild reads the NURBS form's control-point grid and knot vectors, so every
                // surface type is converted first.
                NurbsSurface ns = srf.ToNurbsSurface();
                NurbsSurface newSrf = ChangeDegreeSrf(ns, du, dv);
                // When ChangeDegreeSrf returns null, the object is left as it is.
                if (newSrf != null)
                    doc.Objects.Replace(op.ObjectId, newSrf);
            }
            doc.Views.RedrawEnabled = true; doc.Views.Redraw();
            return Result.Success;
        }

        /// <summary>
        /// Wraps one row or column of surface control points in a non-rational 3-D curve of the
        /// given degree and copies that direction's surface knots into it. A curve of order
        /// degree+1 with n points has n + degree - 1 knots, the same count a surface holds in that
        /// direction for n points, so normally every knot is copied; Min stops at whichever list is
        /// shorter. For example, 4 points at degree 3 take 6 knots.
        /// </summary>
        static NurbsCurve CreateNurbsCurveWithKnots(List<Point3d> pts, NurbsSurfaceKnotList srcKnots, int degree)
        {
            int n = pts.Count;
            NurbsCurve c = new NurbsCurve(3, false, degree + 1, n);
            for (int i = 0; i < n; i++) c.Points.SetPoint(i, pts[i]);

            int knotCount = Math.Min(n + degree - 1, srcKnots.Count);
            for (int i = 0; i < knotCount; i++)
                c.Knots[i] = srcKnots[i];
            return c;
        }

        /// <summary>
        /// cu and cv are the control-point counts in U and V; the grid is split into curves along
        /// each direction, each curve is rebuilt, and the pieces are assembled.
        /// </summary>
        NurbsSurface ChangeDegreeSrf(NurbsSurface srf, int du, int dv)
        {
            int cu = srf.Points.CountU;
            int cv = srf.Points.CountV;

            List<NurbsCurve> crvV = new List<NurbsCurve>();
            // For each U index i, the points along V form one curve with the V knots and V degree,
            // rebuilt to dv, so crvV holds CountU curves.
            for (int i = 0; i < cu; i++)
            {
                List<Point3d> l_pts = new List<Point3d>();
                for (int j = 0; j < cv; j++) l_pts.Add(srf.Points.GetControlPoint(i, j).Location);

                NurbsCurve nc = CreateNurbsCurveWithKnots(l_pts, srf.KnotsV, srf.Degree(1));
                crvV.Add(ChangeDegreeCrv(nc, dv));
            }

            List<NurbsCurve> crvU = new List<NurbsCurve>();
            // For each V index i, the points along U form one curve with the U knots and U degree,
            // rebuilt to du, so crvU holds CountV curves.
            for (int i = 0; i < cv; i++)
            {
                List<Point3d> l_pts = new List<Point3d>();
                for (int j = 0; j < cu; j++) l_pts.Add(srf.Points.GetControlPoint(j, i).Location);

                NurbsCurve nc = CreateNurbsCurveWithKnots(l_pts, srf.KnotsU, srf.Degree(0));
                crvU.Add(ChangeDegreeCrv(nc, du));
            }
            // A grid that is empty in either direction yields no curves, and null is returned.
            if (crvU.Count == 0 || crvV.Count == 0) return null;
            // Sizes and degrees come from the first curve of each list, so every row is taken to
            // rebuild to the same count and degree as the first; cu_out is the new V point count
            // and cv_out the new U point count.
            int cu_out = crvV[0].Points.Count;
            int cv_out = crvU[0].Points.Count;
            int du_out = crvU[0].Degree;
            int dv_out = crvV[0].Degree;

            // The arguments are dimension 3, non-rational, orders du_out+1 and dv_out+1, then the
            // U point count cv_out and the V point count cu_out.
            NurbsSurface ns = NurbsSurface.Create(3, false, du_out + 1, dv_out + 1, cv_out, cu_out);
            // Only the U-direction curves supply control points: curve i fills the points with V
            // index i, and its point j goes to U index j. The paired bounds keep both indices
            // inside the new grid and inside the curve.
            for (int i = 0; i < cu_out && i < crvU.Count; i++)
            {
                NurbsCurve crv = crvU[i];
                for (int j = 0; j < cv_out && j < crv.Points.Count; j++) ns.Points.SetControlPoint(j, i, new ControlPoint(crv.Points[j].Location));
            }
            // Knot vectors come from the first rebuilt curve of each direction; each copy stops at
            // the shorter of the two lists.
            for (int i = 0; i < ns.KnotsU.Count && i < crvU[0].Knots.Count; i++)
                ns.KnotsU[i] = crvU[0].Knots[i];
            for (int i = 0; i < ns.KnotsV.Count && i < crvV[0].Knots.Count; i++)
                ns.KnotsV[i] = crvV[0].Knots[i];
            return ns;
        }

        /// <summary>
        /// Rebuilds a curve at degree d from its control points, trying lower degrees when the
        /// requested one cannot be created.
        /// </summary>
        NurbsCurve ChangeDegreeCrv(NurbsCurve nc, int d)
        {
            List<Point3d> pts = new List<Point3d>();
            for (int i = 0; i < nc.Points.Count; i++) pts.Add(nc.Points[i].Location);

            bool isPeriodic = nc.IsPeriodic;
            // A periodic curve repeats its first Degree control points at the end; dropping them
            // leaves each distinct point once for a periodic Create, so 6 points at degree 3 leave
            // 3.
            if (isPeriodic)
            {
                int period = nc.Degree;
                pts = pts.Take(pts.Count - period).ToList();
            }

            // Steps down from d one degree at a time and returns the first curve Create produces.
            for (int deg = d; deg >= 1; deg--)
            {
                NurbsCurve newNc = NurbsCurve.Create(isPeriodic, deg, pts);
                if (newNc != null) return newNc;
            }
            // When no degree works, the input curve comes back, so the row keeps its original
            // degree and point count.
            return nc;
        }
    }
}
