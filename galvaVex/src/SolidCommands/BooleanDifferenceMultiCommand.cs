/*
 * Subtracts one or more cutter solids from a single picked surface or polysurface, one cutter at a
 * time, and replaces the picked object and all cutters with the result. After the license check,
 * RunCommand takes the first object and locks it while the cutter set is picked, so it cannot be
 * chosen twice. It then collects a Brep and a document object for each cutter. Each subtraction
 * acts on every piece left by the previous one, and a failed step is counted and skipped. The
 * document changes only when the loop was not cancelled, and redraw is held off until then.
 */
using galvaVex.Utilities;
using ZensaVan.Localization;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.IO;
using ObjectType = Rhino.DocObjects.ObjectType;

namespace galvaVex.SolidCommands
{
    public class BooleanDifferenceMultiCommand : Command
    {
        /// <summary>
        /// Registers each prompt key with its text per culture; this must run before any L.STR
        /// lookup of these keys, which the constructor guarantees.
        /// </summary>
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
                ("ru-RU", "Выберите первый объект (поверхность или полиповерхность)."),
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
                ("ru-RU", "Выберите второй набор поверхностей или полиповерхностей."),
            });
            // The {0} placeholder receives failedCount when the message is printed at the end of
            // RunCommand.
            L.RegSTR("{0} failed", new (string, string)[] {
                ("en-US", "{0} object(s) failed to do boolean difference."),
                ("ko-KR", "{0} 개의 개체 불린이 실패했습니다."),
                ("ja-JP", "{0} 個のオブジェクトでブーリアン差集合に失敗しました。"),
                ("zh-CN", "{0} 个物件布林差集失败。"),
                ("zh-TW", "{0} 個物件布林差集失敗。"),
                ("fr-FR", "Échec de la différence booléenne pour {0} objet(s)."),
                ("de-DE", "Boolesche Differenz fehlgeschlagen bei {0} Objekt(en)."),
                ("it-IT", "Differenza booleana non riuscita per {0} oggetto/i."),
                ("es-ES", "Falló la diferencia booleana en {0} objeto(s)."),
                ("cs-CZ", "Booleovský rozdíl se nezdařil u {0} objektů."),
                ("pl-PL", "Różnica boolowska nie powiodła się dla {0} obiektów."),
                ("pt-PT", "Falha na diferença booleana em {0} objeto(s)."),
                ("pt-BR", "Falha na diferença booleana em {0} objeto(s)."),
                ("ru-RU", "Не удалось выполнить булево вычитание для объектов: {0}."),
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
                ("ru-RU", "Отменено."),
            });
        }
        /// <summary>
        /// Field initializers run before the constructor body, so L already exists when
        /// RegisterLocalization is called.
        /// </summary>
        private readonly Localizer L = Localizer.Create();

        public BooleanDifferenceMultiCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static BooleanDifferenceMultiCommand Instance { get; private set; }

        public override string EnglishName => "BooleanDifferenceMulti";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!galvaVex.Utilities.LicenseValidator.ValidateOrPromptUser())
            {
                return Rhino.Commands.Result.Cancel;
            }

            // 첫 번째 서피스 선택
            ObjRef fRef;
            // The filter admits surfaces and polysurfaces only, so an extrusion cannot be the
            // first object, although it can be a cutter.
            Result rPick = Rhino.Input.RhinoGet.GetOneObject(
                L.STR("Select the first object"),
                false,
                ObjectType.Surface | ObjectType.PolysrfFilter, // 오직 표면/폴리표면 허용
                out fRef                                   // 출력: ObjRef(첫 번째 선택)
            );
            // Any non-success is returned unchanged, so an escape by the user stays a Cancel.
            if (rPick != Result.Success || fRef is null)
            {
                return rPick;
            }

            var selA = fRef.Object();
            // brepA starts the subtraction chain; selA is kept to copy its attributes onto the
            // result and to delete it afterwards.
            var brepA = fRef.Brep();
            if (selA is null || brepA is null)
            {
                return Result.Failure;
            }

            // Locking makes the first object unselectable during the second pick, so it cannot
            // also appear among the cutters.
            doc.Objects.Lock(selA.Id, true);

            // 두 번째 집합 선택
            GetObject instFrames = new GetObject();
            instFrames.SetCommandPrompt(L.STR("Select second set"));
            instFrames.GeometryFilter = ObjectType.Surface | ObjectType.PolysrfFilter | ObjectType.Extrusion;
            // Pre-selected objects are not used and unacceptable ones are ignored, so the cutter
            // set always comes from a fresh pick.
            instFrames.EnablePreSelect(false, true);
            instFrames.GetMultiple(1, 0);
            // Unlocking happens before the result check, so the first object is released even when
            // the second pick is cancelled.
            doc.Objects.Unlock(selA.Id, true);
            if (instFrames.CommandResult() != Rhino.Commands.Result.Success)
            {
                return instFrames.CommandResult();
            }

            List<Brep> subtractBreps = new List<Brep>();
            List<RhinoObject> targetObjs = new List<RhinoObject>();
            // The two lists stay index-aligned: a reference goes into both only when its Brep and
            // its object both resolve, otherwise into neither.
            foreach (ObjRef objRef in instFrames.Objects())
            {
                Brep brep = objRef.Brep();
                RhinoObject rObj = objRef.Object();
                if (brep is not null && rObj is not null)
                {
                    subtractBreps.Add(brep);
                    targetObjs.Add(rObj);
                }
            }
            // If no picked cutter yields a Brep, nothing has been changed and Nothing is returned.
            if (subtractBreps.Count == 0)
            {
                return Result.Nothing;
            }

            double tol = doc.ModelAbsoluteTolerance;

            // 차집합 실행
            List<Brep> kept = new List<Brep>() { brepA };
            int failedCount = 0;
            bool cancelled = false;

            doc.Views.RedrawEnabled = false;
            using (EscapeWatcher watcher = new EscapeWatcher())
            {
                for (int i = 0; i < subtractBreps.Count; i++)
                {
                    // Progress counts from zero: with three cutters the prompts read 0/3, 1/3,
                    // 2/3.
                    RhinoApp.SetCommandPrompt($"{i}/{subtractBreps.Count}");

                    // The watcher is checked only between subtractions, so a boolean already
                    // running finishes before a cancel takes effect.
                    if (watcher.Cancelled)
                    {
                        cancelled = true;
                        break;
                    }

                    Brep[] ansBoolean = Brep.CreateBooleanDifference(kept, new Brep[] { subtractBreps[i] }, tol);
                    // A null or empty result leaves kept untouched, so it never becomes empty.
                    // Example: with cutters C1, C2, C3 where C2 fails, the final pieces carry the
                    // cuts of C1 and C3, and failedCount is 1.
                    if (ansBoolean is null || ansBoolean.Length == 0)
                    {
                        failedCount++;
                        // 이 대상만 건너뛰고 다음 대상 진행
                        continue;
                    }

                    kept.Clear();
                    kept.AddRange(ansBoolean);
                }
            }

            // On cancel, no result is added and neither the first object nor the cutters are
            // deleted.
            if (!cancelled)
            {
                foreach (Brep b in kept)
                {
                    // Each remaining piece becomes its own object with the first object's
                    // attributes, so a difference that splits the solid in two yields two objects.
                    doc.Objects.AddBrep(b, selA.Attributes);
                }
                doc.Objects.Delete(selA, quiet: true);

                // Every collected cutter is deleted, whatever its own subtraction returned.
                foreach (RhinoObject rObj in targetObjs)
                {
                    doc.Objects.Delete(rObj, quiet: true);
                }
            }
            // Redraw is restored on both the cancelled path and the completed path.
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            if (cancelled)
            {
                RhinoApp.WriteLine(L.STR("Cancelled"));
            }
            if (failedCount > 0)
            {
                RhinoApp.WriteLine(L.STR("{0} failed", failedCount));
            }

            // Failures do not change the result on their own: a run in which some cutters failed
            // still returns Success.
            return cancelled
                ? Result.Cancel
                : Result.Success;
        }
    }
}
