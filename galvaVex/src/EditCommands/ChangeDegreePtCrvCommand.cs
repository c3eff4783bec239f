/*
 * Rebuilds each selected curve at a new degree from its own control points, optionally inserting a
 * point halfway between each pair of neighbours. RunCommand first collects the curves and scans
 * them for the lowest and highest degree, which decide the wording of the prompt. One option
 * prompt then reads the degree and the midpoint toggle. For each curve it takes the NURBS form's
 * control points, dropping the wrapped repeats of a periodic curve. It creates a new curve with
 * those points as control points, at the requested degree or the next lower one that works, and
 * puts it in place of the selected object's geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using galvaVex.Utilities;

namespace galvaVex.EditCommands
{
    /// <summary>
    /// Rhino command whose static Instance is set to the object its constructor builds.
    /// </summary>
    public class ChangeDegreePtCrvCommand : Command
    {
        /// <summary>
        /// Registers each prompt key with its translations so later L.STR lookups by the same key
        /// find a text; every key is also its en-US text.
        /// </summary>
        void RegisterLocalization()
        {
            L.RegSTR("Select curves to change degree", ("en-US", "Select curves to change degree"),
                ("ko-KR", "차수를 변경할 커브를 선택하세요"),
                ("ja-JP","次数を変更するカーブを選択"),
                ("zh-CN","选择要更改阶数的曲线"),
                ("zh-TW","選取要變更階數的曲線"),
                ("fr-FR","Sélectionnez les courbes dont changer le degré"),
                ("de-DE","Kurven zum Ändern des Grads wählen"),
                ("it-IT","Selezionare le curve di cui cambiare il grado"),
                ("es-ES","Seleccione las curvas cuyo grado cambiar"),
                ("cs-CZ","Vyberte křivky ke změně stupně"),
                ("pl-PL","Wybierz krzywe do zmiany stopnia"),
                ("pt-PT","Selecione as curvas para alterar o grau"),
                ("pt-BR","Selecione as curvas para alterar o grau"),
                ("ru-RU","Выберите кривые для смены степени")
            );
            // The {0} placeholder receives the single degree shared by all selected curves.
            L.RegSTR("New degree(current degree is {0})",      ("en-US","New degree(current degree is {0})"),
                ("ko-KR", "새로운 차수(현재 차수: {0})"),
                ("ja-JP","新しい次数 (現在の次数: {0})"),
                ("zh-CN","新阶数 (当前阶数为 {0})"),
                ("zh-TW","新階數 (目前階數為 {0})"),
                ("fr-FR","Nouveau degré (le degré actuel est {0})"),
                ("de-DE","Neuer Grad (aktueller Grad ist {0})"),
                ("it-IT","Nuovo grado (il grado attuale è {0})"),
                ("es-ES","Nuevo grado (el grado actual es {0})"),
                ("cs-CZ","Nový stupeň (aktuální stupeň je {0})"),
                ("pl-PL","Nowy stopień (bieżący stopień to {0})"),
                ("pt-PT","Novo grau (o grau atual é {0})"),
                ("pt-BR","Novo grau (o grau atual é {0})"),
                ("ru-RU","Новая степень (текущая степень: {0})")
            );
            // {0} and {1} receive the lowest and highest degree when the selection mixes degrees.
            L.RegSTR("New degree(current degree is {0} to {1})", ("en-US","New degree(current degree is {0} to {1})"),
                ("ko-KR", "새로운 차수(현재 차수: {0}~{1})"),
                ("ja-JP","新しい次数 (現在の次数: {0}～{1})"),
                ("zh-CN","新阶数 (当前阶数为 {0} 到 {1})"),
                ("zh-TW","新階數 (目前階數為 {0} 到 {1})"),
                ("fr-FR","Nouveau degré (les degrés actuels vont de {0} à {1})"),
                ("de-DE","Neuer Grad (aktuelle Grade: {0} bis {1})"),
                ("it-IT","Nuovo grado (i gradi attuali vanno da {0} a {1})"),
                ("es-ES","Nuevo grado (los grados actuales van de {0} a {1})"),
                ("cs-CZ","Nový stupeň (aktuální stupně: {0} až {1})"),
                ("pl-PL","Nowy stopień (bieżące stopnie: od {0} do {1})"),
                ("pt-PT","Novo grau (os graus atuais vão de {0} a {1})"),
                ("pt-BR","Novo grau (os graus atuais vão de {0} a {1})"),
                ("ru-RU","Новая степень (текущие степени: от {0} до {1})")
            );
            // Label of the toggle that inserts midpoints between neighbouring control points.
            L.RegSTR("MidPoint", ("en-US", "MidPoint"),
                ("ko-KR", "중간점추가"),
                ("ja-JP","中間点"),
                ("zh-CN","中点"),
                ("zh-TW","中點"),
                ("fr-FR","PointMedian"),
                ("de-DE","Mittelpunkt"),
                ("it-IT","PuntoMedio"),
                ("es-ES","PuntoMedio"),
                ("cs-CZ","StredniBod"),
                ("pl-PL","PunktSrodkowy"),
                ("pt-PT","PontoMedio"),
                ("pt-BR","PontoMedio"),
                ("ru-RU","СредняяТочка")
            );
        }
        /// <summary>
        /// The field initializer runs before the constructor body, so L already exists when
        /// RegisterLocalization fills it.
        /// </summary>
        readonly ZensaVan.Localization.Localizer L = ZensaVan.Localization.Localizer.Create();
        public ChangeDegreePtCrvCommand()
        {
            Instance = this;
            // Registration has to happen before any L.STR lookup, and the first lookup happens in
            // RunCommand's prompts.
            RegisterLocalization();
        }

        ///<summary>The only instance of the ChangeDegreePtCrv command.</summary>
        public static ChangeDegreePtCrvCommand Instance
        {
            get; private set;
        }

        public override string EnglishName => "ChangeDegreePtCrv";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Stops with Failure before any prompt when the license check does not pass.
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Failure;
            GetObject gc = new GetObject();
            gc.SetCommandPrompt(L.STR("Select curves to change degree"));
            // Only curves can be picked; GetMultiple(1, 0) requires at least one and sets no upper
            // bound.
            gc.GeometryFilter = Rhino.DocObjects.ObjectType.Curve; gc.GetMultiple(1, 0);
            // A cancelled or failed pick is passed straight back as the command result.
            if (gc.CommandResult() != Result.Success)
                return gc.CommandResult();
            // min starts above the largest allowed degree, 11, and max starts at 0, so the first
            // curve sets both; degrees 2, 3, 3 give min 2 and max 3.
            int min = 12; int max = 0;
            foreach (ObjRef op in gc.Objects())
            {
                int degree = op.Curve().Degree;
                if (degree < min) min = degree;
                if (degree > max) max = degree;
            }
            string s;
            // Equal bounds mean one shared degree and select the single-value prompt; otherwise
            // the range prompt is shown.
            if(min==max)
                s = string.Format(L.STR("New degree(current degree is {0})"), max);
            else
                s = string.Format(L.STR("New degree(current degree is {0} to {1})"), min, max);
            // The degree option starts at the highest current degree and is bounded to 1 through
            // 11.
            OptionInteger oi = new OptionInteger(max, 1, 11);
            OptionToggle mdOpt = new OptionToggle(false, "No", "Yes");
            GetOption go = new GetOption();
            go.SetCommandPrompt(s);
            // Pressing Enter with no input ends the prompt and keeps the current option values.
            go.AcceptNothing(true);
            go.AddOptionInteger("Degree", ref oi);
            go.AddOptionToggle(L.STR("MidPoint"), ref mdOpt);

            // Option clicks update oi and mdOpt through their refs and fall through to ask again;
            // only Enter or a non-option result leaves the loop.
            while (true)
            {
                GetResult get_rc = go.Get();
                if (get_rc == GetResult.Nothing)
                    break;
                else if (get_rc == GetResult.Number)
                {
                    // A typed number becomes the degree only within 1 to 11; any other number is
                    // ignored and the prompt repeats.
                    int n = (int)go.Number();
                    if (n >= 1 && n <= 11) oi.CurrentValue = n;
                    continue;
                }
                else if (get_rc != GetResult.Option)
                {
                    // Cancel and other results abort with Failure, while an Object result ends the
                    // loop and continues like Enter.
                    if (get_rc != GetResult.Object)
                        return Result.Failure;
                    break;
                }
            }

            int d = oi.CurrentValue;
            bool addMidPt = mdOpt.CurrentValue;
            // Redraw stays off while the curves are replaced and is turned back on with a single
            // redraw after the loop.
            doc.Views.RedrawEnabled = false;
            foreach (ObjRef op in gc.Objects())
            {
                Curve cv = op.Curve();
                // References that yield no curve are skipped.
                if (cv == null) continue;
                // The NURBS form gives every kind of curve a control-point list to rebuild from.
                NurbsCurve nc = cv.ToNurbsCurve();

                List<Point3d> pts = new();
                for (int i = 0; i < nc.Points.Count; i++)
                    pts.Add(nc.Points[i].Location);

                bool isPeriodic = false;
                // A closed degree-1 curve counts as periodic even though IsPeriodic is not
                // consulted for it, so a closed polyline is rebuilt as a periodic curve.
                if (nc.Degree == 1) { if (nc.IsClosed) isPeriodic = true;}
                else { if (nc.IsPeriodic) isPeriodic = true;}

                // 1) CV 리스트 준비
                List<Point3d> basePts = new();

                if (isPeriodic)
                {
                    int p = nc.Degree;
                    
                    // A periodic curve stores its first p control points again at the end, so
                    // taking Count - p points keeps each distinct point once; 7 points at degree 3
                    // leave 4.
                    for (int i = 0; i < pts.Count - p; i++)
                        basePts.Add(pts[i]);

                    // Each base point is followed by its midpoint with the next one, and a last
                    // midpoint between the last and first points closes the loop, so 4 base points
                    // become 8.
                    if (addMidPt)
                    {
                        List<Point3d> cvs = new List<Point3d>();
                        for (int i = 0; i < basePts.Count - 1; i++)
                        {
                            cvs.Add(basePts[i]);
                            cvs.Add((basePts[i] + basePts[(i + 1)]) / 2f);
                        }
                        cvs.Add(basePts.Last());
                        cvs.Add((basePts.Last() + basePts.First()) / 2f);
                        basePts = cvs;
                    }
                }
                else
                {
                    // With no wrap-around, P0..P3 become P0, M01, P1, M12, P2, M23, P3, that is 2n
                    // - 1 points.
                    if (addMidPt)
                    {
                        for(int i=0;i<pts.Count-1;i++)
                        {
                            basePts.Add(pts[i]);
                            basePts.Add((pts[i] + pts[i + 1]) / 2f);
                        }
                        basePts.Add(pts.Last());
                    }
                    else
                        basePts = pts;
                }

                // 2) 새로운 NurbsCurve 생성
                NurbsCurve newNc = null;

                // Tries the requested degree first and steps down by one until NurbsCurve.Create
                // returns a curve; if it fails at 5 and 4, degree 3 is used, and if even degree 1
                // fails newNc stays null.
                for (int deg = d; deg >= 1; deg--)
                {
                    newNc = NurbsCurve.Create(isPeriodic, deg, basePts);
                    if (newNc != null)
                        break;
                }

                // Only a successfully built curve replaces the original; otherwise the object is
                // left unchanged.
                if (newNc != null)
                {
                    doc.Objects.Replace(op.ObjectId, newNc);
                }
            }
            // Restores drawing and redraws once so every replaced curve appears together.
            doc.Views.RedrawEnabled = true; doc.Views.Redraw();
            return Result.Success;
        }
    }
}
