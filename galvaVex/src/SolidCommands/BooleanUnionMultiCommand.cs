/*
 * Unions a first picked surface or polysurface with a second picked set, growing outward one pass
 * at a time. Each candidate's render mesh is fetched once and kept with its object and Brep in a
 * Piece. Each pass tests the candidates against a mesh of everything absorbed so far. The ones
 * that cross it are unioned into the current Brep in a single call, and the rest carry over to the
 * next pass. The loop ends when no candidates are left, when a pass leaves as many as the one
 * before, or when Esc is pressed. The document changes only after the loop, and a cancel leaves it
 * untouched.
 */
using galvaVex.Utilities;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using ZensaVan.Localization;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry.Intersect;


namespace galvaVex.SolidCommands
{
    /// <summary>
    /// 선택한 첫 객체에 메쉬가 교차하는 다른 객체들을 반복적으로 흡수하며 불린 유니온하는 커맨드.
    /// </summary>
    public class BooleanUnionMultiCommand : Command
    {
        /// <summary>
        /// Holds the per-locale texts registered in the constructor. RunCommand looks them up by
        /// key and passes format arguments such as the pass number or the failure count.
        /// </summary>
        private readonly Localizer L = Localizer.Create();

        /// <summary>
        /// Set by the constructor to the most recently constructed instance.
        /// </summary>
        public static BooleanUnionMultiCommand Instance
        {
            get; private set;
        }

        public override string EnglishName => "BooleanUnionMulti";

        public BooleanUnionMultiCommand()
        {
            Instance = this;
            // Registers every key that RunCommand later passes to L.STR.
            RegisterLocalization();
        }

        private void RegisterLocalization()
        {
            L.RegSTR("Select the first object", new (string, string)[] {
                    ("en-US", "Select the first object(surface or polysurface)."),
                    ("ko-KR", "첫 번째 오브젝트(서피스/폴리서피스)를 선택하세요."),
                    ("ja-JP", "最初のオブジェクト(サーフェスまたはポリサーフェス)を選択します。"),
                    ("zh-CN", "选择第一个物件(曲面或多重曲面)。"),
                    ("zh-TW", "選取第一個物件(曲面或多重曲面)。"),
                    ("fr-FR", "Sélectionnez le premier objet (surface ou polysurface)."),
                    ("de-DE", "Erstes Objekt wählen (Fläche oder Polyfläche)."),
                    ("it-IT", "Selezionare il primo oggetto (superficie o polisuperficie)."),
                    ("es-ES", "Seleccione el primer objeto (superficie o polisuperficie)."),
                    ("cs-CZ", "Vyberte první objekt (plocha nebo sdružená plocha)."),
                    ("pl-PL", "Wybierz pierwszy obiekt (powierzchnia lub polipowierzchnia)."),
                    ("pt-PT", "Selecione o primeiro objeto (superfície ou polissuperfície)."),
                    ("pt-BR", "Selecione o primeiro objeto (superfície ou polissuperfície)."),
                    ("ru-RU", "Выберите первый объект (поверхность или полиповерхность).")
                });

            L.RegSTR("Select second set", new (string, string)[] {
                    ("en-US", "Select second set of surfaces or polysurfaces."),
                    ("ko-KR", "두 번째 집합(서피스/폴리서피스)을 선택하세요."),
                    ("ja-JP", "2番目のサーフェスまたはポリサーフェスの集合を選択します。"),
                    ("zh-CN", "选择第二组曲面或多重曲面。"),
                    ("zh-TW", "選取第二組曲面或多重曲面。"),
                    ("fr-FR", "Sélectionnez le deuxième ensemble de surfaces ou polysurfaces."),
                    ("de-DE", "Zweiten Satz Flächen oder Polyflächen wählen."),
                    ("it-IT", "Selezionare il secondo insieme di superfici o polisuperfici."),
                    ("es-ES", "Seleccione el segundo conjunto de superficies o polisuperficies."),
                    ("cs-CZ", "Vyberte druhou sadu ploch nebo sdružených ploch."),
                    ("pl-PL", "Wybierz drugi zestaw powierzchni lub polipowierzchni."),
                    ("pt-PT", "Selecione o segundo conjunto de superfícies ou polissuperfícies."),
                    ("pt-BR", "Selecione o segundo conjunto de superfícies ou polissuperfícies."),
                    ("ru-RU", "Выберите второй набор поверхностей или полиповерхностей.")
                });

            // The {0} placeholder is filled by the argument given to L.STR, here the failure
            // count.
            L.RegSTR("{0} failed", new (string, string)[] {
                    ("en-US", "{0} object(s) failed to do boolean union."),
                    ("ko-KR", "{0} 개의 개체 불린이 실패 했습니다."),
                    ("ja-JP", "{0} 個のオブジェクトでブーリアン和集合に失敗しました。"),
                    ("zh-CN", "{0} 个物件布林联集失败。"),
                    ("zh-TW", "{0} 個物件布林聯集失敗。"),
                    ("fr-FR", "Échec de l'union booléenne pour {0} objet(s)."),
                    ("de-DE", "Boolesche Vereinigung fehlgeschlagen bei {0} Objekt(en)."),
                    ("it-IT", "Unione booleana non riuscita per {0} oggetto/i."),
                    ("es-ES", "Falló la unión booleana en {0} objeto(s)."),
                    ("cs-CZ", "Booleovské sjednocení se nezdařilo u {0} objektů."),
                    ("pl-PL", "Suma boolowska nie powiodła się dla {0} obiektów."),
                    ("pt-PT", "Falha na união booleana em {0} objeto(s)."),
                    ("pt-BR", "Falha na união booleana em {0} objeto(s)."),
                    ("ru-RU", "Не удалось выполнить булево объединение для объектов: {0}.")
                });

            // The {0} placeholder receives the current pass number, starting at 1.
            L.RegSTR("In progress {0}", new (string, string)[] {
                    ("en-US", "Boolean union in progress... {0} step, Press Esc to cancel"),
                    ("ko-KR", "불린 합집합 진행중... {0}단계, 취소하려면 Esc를 누르세요"),
                    ("ja-JP", "ブーリアン和集合を処理中... {0} 段階、Esc でキャンセル"),
                    ("zh-CN", "布林联集进行中... 第 {0} 步,按 Esc 取消"),
                    ("zh-TW", "布林聯集進行中... 第 {0} 步,按 Esc 取消"),
                    ("fr-FR", "Union booléenne en cours... étape {0}, Échap pour annuler"),
                    ("de-DE", "Boolesche Vereinigung läuft... Schritt {0}, Esc zum Abbrechen"),
                    ("it-IT", "Unione booleana in corso... passo {0}, premere Esc per annullare"),
                    ("es-ES", "Unión booleana en curso... paso {0}, pulse Esc para cancelar"),
                    ("cs-CZ", "Probíhá booleovské sjednocení... krok {0}, zrušíte klávesou Esc"),
                    ("pl-PL", "Trwa suma boolowska... krok {0}, naciśnij Esc, aby anulować"),
                    ("pt-PT", "União booleana em curso... passo {0}, prima Esc para cancelar"),
                    ("pt-BR", "União booleana em curso... passo {0}, prima Esc para cancelar"),
                    ("ru-RU", "Булево объединение... шаг {0}, Esc — отмена")
                });

            L.RegSTR("Cancelled", new (string, string)[] {
                    ("en-US", "Cancelled."),
                    ("ko-KR", "취소되었습니다."),
                    ("ja-JP", "キャンセルされました。"),
                    ("zh-CN", "已取消。"),
                    ("zh-TW", "已取消。"),
                    ("fr-FR", "Annulé."),
                    ("de-DE", "Abgebrochen."),
                    ("it-IT", "Annullato."),
                    ("es-ES", "Cancelado."),
                    ("cs-CZ", "Zrušeno."),
                    ("pl-PL", "Anulowano."),
                    ("pt-PT", "Cancelado."),
                    ("pt-BR", "Cancelado."),
                    ("ru-RU", "Отменено.")
                });
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Returns Cancel without touching the document when the license check fails.
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            // 첫 번째 객체 선택
            ObjRef objRef1;
            // Any non-success result, such as Esc, is passed back unchanged.
            Result rc = RhinoGet.GetOneObject(L.STR("Select the first object"), false, ObjectType.Brep | ObjectType.Surface, out objRef1);

            if (rc != Result.Success || objRef1 == null)
                return rc;

            RhinoObject firstObject = objRef1.Object();
            // Both are needed: the object supplies the attributes for the result and is deleted
            // later, and the Brep is where the union starts. If either is missing, the command
            // ends with Failure.
            Brep firstBreps = objRef1.Brep();

            if (firstObject == null || firstBreps == null)
                return Result.Failure;

            // 첫 번째 객체는 선택되지 않도록 일시적으로 잠금.
            doc.Objects.Lock(firstObject.Id, true);

            GetObject getObjects = new GetObject();
            getObjects.SetCommandPrompt(L.STR("Select second set"));
            getObjects.GeometryFilter = ObjectType.Brep | ObjectType.Surface;
            // Preselection is off, so objects that were selected before the command, the first
            // object among them, are not taken as the second set. The user must pick after the
            // prompt.
            getObjects.EnablePreSelect(false, true);
            // At least one object is required, with no upper limit.
            getObjects.GetMultiple(1, 0);

            // Unlocking happens before the result check, so a cancelled second pick does not leave
            // the first object locked.
            doc.Objects.Unlock(firstObject.Id, true);

            if (getObjects.CommandResult() != Result.Success)
                return getObjects.CommandResult();

            // Picks whose Brep or object cannot be read are dropped silently.
            var pool = new List<Piece>();
            foreach (var objRef in getObjects.Objects())
            {
                var brep = objRef.Brep();
                var rhinoObject = objRef.Object();
                if (brep != null && rhinoObject != null)
                    pool.Add(new Piece(rhinoObject, brep, RenderMeshOf(rhinoObject)));
            }

            // If no usable object was picked, the command returns Nothing and the document is
            // unchanged.
            if (pool.Count == 0)
                return Result.Nothing;

            double tolerance = doc.ModelAbsoluteTolerance;

            var current = firstBreps;
            var currentMesh = RenderMeshOf(firstObject);
            var unionedObjects = new List<RhinoObject>();
            // Counts failed union calls, not objects. A single failure can cover several engaged
            // pieces.
            int fail = 0;

            // 현재 형상에 루프를 돌며 겹치는 객체를 흡수.
            // 현재 형상에 추가되지 않는 객체가 남는다면 다시 시도해본다.
            int pass = 1;
            // Holds the remaining count of the previous pass. Starting at -1 means it cannot match
            // any count, so the first pass never stops on the no-progress check.
            int prevRemaining = -1;
            bool cancelled = false;

            // Redraw stays off until after the loop and is turned back on for both the cancelled
            // and the normal path.
            doc.Views.RedrawEnabled = false;
            
            using (var escapeChecker = new EscapeWatcher())
            {
                while (true)
                {
                    RhinoApp.SetCommandPrompt(L.STR("In progress {0}", pass));

                    // Esc is read only here, once per pass, so a union call that is already
                    // running finishes before the cancel is noticed.
                    if (escapeChecker.Cancelled)
                    {
                        cancelled = true;
                        break;
                    }

                    var engaged = new List<Piece>();
                    var remaining = new List<Piece>();
                    // Works on a copy so that appending touched meshes does not change the mesh
                    // still being tested in this pass. The copy becomes currentMesh for the next
                    // pass. If currentMesh is null, nothing can touch it and this stays null.
                    Mesh engagedMesh = currentMesh?.DuplicateMesh();

                    foreach (var piece in pool)
                    {
                        // Each piece is tested against the mesh as it stood at the start of the
                        // pass. A piece that touches only another piece engaged in this same pass
                        // waits for the next pass.
                        if (Touches(currentMesh, piece.RenderMesh))
                        {
                            engaged.Add(piece);
                            if (engagedMesh != null && piece.RenderMesh != null)
                                engagedMesh.Append(piece.RenderMesh);
                        }
                        else
                        {
                            remaining.Add(piece);
                        }
                    }

                    if (engaged.Count > 0)
                    {
                        var inputs = new List<Brep> { current };
                        foreach (var piec in engaged) inputs.Add(piec.Brep);
                        // The current Brep and all engaged Breps go into one union call.
                        var result = Brep.CreateBooleanUnion(inputs, tolerance);
                        
                        // Exactly one resulting Brep is required. A null, empty or multi-part
                        // result counts as a failure: current stays as it was, and the engaged
                        // pieces are neither returned to the pool nor deleted.
                        if (result != null && result.Length == 1)
                        {
                            current = result[0];
                            foreach (var piece in engaged)
                                unionedObjects.Add(piece.Object);
                        }
                        else
                            fail++;
                    }

                    if (remaining.Count == 0) break;
                    // Example: with 5 picks, pass 1 engages 2 and leaves 3, which differs from -1,
                    // so pass 2 runs. If pass 2 engages none, 3 remain again and the loop ends
                    // with those 3 left in the document.
                    if (prevRemaining == remaining.Count) break;
                        prevRemaining = remaining.Count;
                    pool = remaining;
                    // The next pass tests against the mesh that now includes every piece engaged
                    // in this pass.
                    currentMesh = engagedMesh;
                    pass++;
                }
            }

            // 결과 반영 및 원본 삭제
            if (!cancelled)
            {
                // The result takes the first object's attributes, such as its layer.
                doc.Objects.AddBrep(current, firstObject.Attributes);
                
                // 첫 번째 객체 삭제
                doc.Objects.Delete(firstObject, true);

                // 유니온에 참여한 모든 객체 삭제
                foreach (var obj in unionedObjects)
                {
                    // Only absorbed objects are deleted. Pieces left in the pool or caught in a
                    // failed union remain.
                    doc.Objects.Delete(obj, true);
                }
            }

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            if (cancelled)
                RhinoApp.WriteLine(L.STR("Cancelled"));
            if (fail > 0)
                RhinoApp.WriteLine(L.STR("{0} failed", fail));

            // Success is returned even when some unions failed; failures are only reported in the
            // message above.
            return cancelled ? Result.Cancel : Result.Success;
        }

        /// <summary>
        /// 두 메쉬가 교차선을 하나라도 가지는지 여부.
        /// </summary>
        private static bool Touches(Mesh a, Mesh b)
        {
            if (a == null || b == null) return false;

            // MeshMeshFast returns intersection segments, so a piece lying wholly inside or
            // outside the other without their surfaces crossing counts as not touching.
            var lines = Intersection.MeshMeshFast(a, b);

            return lines != null && lines.Length > 0;
        }

        /// <summary>
        /// Bundles a candidate's object, Brep and mesh so the mesh is built once and reused on
        /// every pass.
        /// </summary>
        private struct Piece
        {
            public readonly RhinoObject Object;
            public readonly Brep Brep;
            public readonly Mesh RenderMesh;
            public Piece(RhinoObject obj, Brep brep, Mesh mesh)
            {
                Object = obj; Brep = brep; RenderMesh = mesh;
            }
        }
        /// <summary>
        /// The result can be null; Touches and the mesh appends both check for that.
        /// </summary>
        private static Mesh RenderMeshOf(RhinoObject obj) => RenderMeshUtil.MergedMeshOf(obj);
    }


}
