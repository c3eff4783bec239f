/*
 * Replaces trimmed surfaces and polysurfaces with the untrimmed NURBS form of their faces'
 * underlying surfaces, optionally leaving joined edge curves behind. After the license check, the
 * user picks objects and answers a yes/no prompt, and then each object is handled on its own. A
 * single-face object is replaced in place; a multi-face object becomes one untrimmed surface per
 * face and is removed. KeepEdges reads the Brep before the object is changed, so the kept curves
 * trace the old trim boundaries.
 */
using galvaVex.Utilities;
using ZensaVan.Localization;
using static ZensaVan.Utilities.UTL;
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
using System.Linq;
using ObjectType = Rhino.DocObjects.ObjectType;

namespace galvaVex.SurfaceCommands
{
    public class UntrimAllPCommand : Command
    {
        private void RegisterLocalization()
        {
            L.RegSTR("Select surfaces", new (string, string)[] {
                ("en-US", "Select surfaces or polysurfaces to untrim."),
                ("ko-KR", "언트림할 서피스 또는 폴리서피스를 선택하세요."),
                ("ja-JP", "アントリムするサーフェスまたはポリサーフェスを選択。"),
                ("zh-CN", "选取要取消修剪的曲面或多重曲面。"),
                ("zh-TW", "選取要取消修剪的曲面或多重曲面。"),
                ("fr-FR", "Sélectionnez les surfaces ou polysurfaces à détrimer."),
                ("de-DE", "Flächen oder Polyflächen zum Aufheben des Trimmens wählen."),
                ("it-IT", "Selezionare le superfici o polisuperfici di cui annullare il taglio."),
                ("es-ES", "Seleccione las superficies o polisuperficies cuyo recorte anular."),
                ("cs-CZ", "Vyberte plochy nebo sdružené plochy k zrušení oříznutí."),
                ("pl-PL", "Wybierz powierzchnie lub polipowierzchnie do cofnięcia przycięcia."),
                ("pt-PT", "Selecione as superfícies ou polissuperfícies cujo corte anular."),
                ("pt-BR", "Selecione as superfícies ou polissuperfícies cujo corte anular."),
                ("ru-RU", "Выберите поверхности или полиповерхности для снятия обрезки."),
            });
            // This key is the option name shown in the yes/no prompt, so its texts contain no
            // spaces.
            L.RegSTR("KeepTrimObjects", new (string, string)[] {
                ("en-US", "KeepTrimObjects"),
                ("ko-KR", "트림경계를남길지"),
                ("ja-JP", "トリムオブジェクトを残す"),
                ("zh-CN", "保留修剪物件"),
                ("zh-TW", "保留修剪物件"),
                ("fr-FR", "ConserverObjetsDeCoupe"),
                ("de-DE", "TrimmObjekteBehalten"),
                ("it-IT", "MantieniOggettiDiTaglio"),
                ("es-ES", "ConservarObjetosDeRecorte"),
                ("cs-CZ", "PonechatOřezObjekty"),
                ("pl-PL", "ZachowajObiektyPrzycinania"),
                ("pt-PT", "ManterObjetosDeCorte"),
                ("pt-BR", "ManterObjetosDeCorte"),
                ("ru-RU", "СохранитьОбъектыОбрезки"),
            });
        }
        private readonly Localizer L = Localizer.Create();

        public UntrimAllPCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static UntrimAllPCommand Instance { get; private set; }

        public override string EnglishName => "UntrimAllP";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!galvaVex.Utilities.LicenseValidator.ValidateOrPromptUser())
            {
                return Result.Cancel;
            }

            GetObject go = new GetObject();
            go.SetCommandPrompt(L.STR("Select surfaces"));
            go.GeometryFilter = ObjectType.Surface | ObjectType.PolysrfFilter;
            // At least one object is required, with no upper limit; pre-selected objects are
            // accepted.
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success)
            {
                return go.CommandResult();
            }

            bool keepEdges = false;
            // Starts at No; pressing Enter returns Nothing and leaves keepEdges false, which is
            // accepted like an answer. Any other result, such as Cancel, returns without changing
            // anything.
            Result dialogResult = RhinoGet.GetBool(L.STR("KeepTrimObjects"), true, "No", "Yes", ref keepEdges);
            if (dialogResult == Result.Success || dialogResult == Result.Nothing)
            {
                double tol = doc.ModelAbsoluteTolerance;
                // The references are copied into a list before the document is edited.
                List<ObjRef> refs = new List<ObjRef>(go.Objects());
                doc.Views.RedrawEnabled = false;
                foreach (ObjRef oRef in refs)
                {
                    Brep brep = oRef.Brep();
                    RhinoObject rObj = oRef.Object();
                    // Objects that yield no Brep, or a Brep with no faces, are skipped silently.
                    if (brep is null || rObj is null || brep.Faces.Count == 0)
                    {
                        continue;
                    }

                    // Edges are taken before the object is replaced or deleted.
                    if (keepEdges)
                    {
                        KeepEdges(doc, brep, rObj.Attributes, tol);
                    }

                    if (brep.Faces.Count == 1)
                    {
                        // UnderlyingSurface ignores the face's trim loops, so the NURBS form is
                        // the full untrimmed surface.
                        NurbsSurface unt = brep.Faces[0].UnderlyingSurface().ToNurbsSurface();
                        if (unt is not null)
                        {
                            // Replace keeps the object's id and attributes; if the conversion
                            // fails, the trimmed object stays as it is.
                            doc.Objects.Replace(oRef, unt);
                        }
                        continue;
                    }

                    // A face whose conversion fails is left out. The original is deleted only if
                    // at least one face was added, so an object with no convertible face remains
                    // untouched. Example: a six-face box becomes six separate surfaces sharing its
                    // attributes.
                    bool addedAny = false;
                    foreach (BrepFace face in brep.Faces)
                    {
                        NurbsSurface unt = face.UnderlyingSurface().ToNurbsSurface();
                        if (unt is null)
                        {
                            continue;
                        }
                        if (doc.Objects.AddSurface(unt, rObj.Attributes) != Guid.Empty)
                        {
                            addedAny = true;
                        }
                    }
                    if (addedAny)
                    {
                        doc.Objects.Delete(rObj, quiet: true);
                    }
                }
                doc.Views.RedrawEnabled = true;
                doc.Views.Redraw();
                return Result.Success;
            }
            else
            {
                return dialogResult;
            }
        }
        /// <summary>
        /// Duplicates every edge, joins the copies within the model tolerance (curve direction may
        /// be reversed), and adds each joined curve with the source object's attributes, selecting
        /// it. Returns early when there are no edges or the join yields null.
        /// </summary>
        private static void KeepEdges(RhinoDoc doc, Brep brep, ObjectAttributes attributes, double tol)
        {
            List<Curve> edges = new List<Curve>();
            foreach (BrepEdge edge in brep.Edges)
            {
                Curve seg = edge.DuplicateCurve();
                if (seg is not null)
                {
                    edges.Add(seg);
                }
            }
            if (edges.Count == 0)
            {
                return;
            }

            Curve[] joined = Curve.JoinCurves(edges,
                joinTolerance: tol,
                preserveDirection: false);
            if (joined is null)
            {
                return;
            }

            foreach (Curve crv in joined)
            {
                Guid id = doc.Objects.AddCurve(crv, attributes);
                if (id != Guid.Empty)
                {
                    doc.Objects.Select(id, true);
                }
            }
        }
    }
}
