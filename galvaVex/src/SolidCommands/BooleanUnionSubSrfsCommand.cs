/*
 * Replaces picked faces of existing solids with the Boolean union of those faces and a second set
 * of surfaces or polysurfaces, then joins the result back onto what remains of each solid. The
 * picked faces are grouped by their owning object, and ExcludingGetter keeps those owners out of
 * the second pick. Each owner's faces are pulled out of a duplicate of its Brep. The pulled faces
 * are joined, unioned with the second set, and joined again with the leftover solid parts. The
 * document changes only after the union succeeds: the final Breps are added, and every owner and
 * every second-set object is deleted.
 */
using galvaVex.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using ZensaVan.Localization;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;


namespace galvaVex.SolidCommands
{
    //////////////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////////////
    //
    // BooleanUnionSubSrfsCommand
    //
    //////////////////////////////////////////////////////////////////
    //////////////////////////////////////////////////////////////////


    public class BooleanUnionSubSrfsCommand : Command
    {
        /// <summary>
        /// Holds the localized prompt texts registered by RegisterLocalization, looked up by key in
        /// RunCommand.
        /// </summary>
        private readonly Localizer L = Localizer.Create();

        private void RegisterLocalization()
        {
            L.RegSTR("Select faces", new (string, string)[] {
                    ("en-US", "Select faces from solids"),
                    ("ko-KR", "솔리드의 페이스들을 선택하세요"),
                    ("ja-JP", "ソリッドのフェースを選択"),
                    ("zh-CN", "选择实体的面"),
                    ("zh-TW", "選取實體的面"),
                    ("fr-FR", "Sélectionnez des faces de solides"),
                    ("de-DE", "Flächen von Volumenkörpern wählen"),
                    ("it-IT", "Selezionare le facce dei solidi"),
                    ("es-ES", "Seleccione caras de sólidos"),
                    ("cs-CZ", "Vyberte stěny těles"),
                    ("pl-PL", "Wybierz ściany brył"),
                    ("pt-PT", "Selecione faces de sólidos"),
                    ("pt-BR", "Selecione faces de sólidos"),
                    ("ru-RU", "Выберите грани тел")
                });

            L.RegSTR("Select objects to union", new (string, string)[] {
                    ("en-US", "Select surfaces or polysurfaces to union"),
                    ("ko-KR", "불린할 서피스나 폴리서피스들을 선택하세요"),
                    ("ja-JP", "結合するサーフェスまたはポリサーフェスを選択"),
                    ("zh-CN", "选择要联集的曲面或多重曲面"),
                    ("zh-TW", "選取要聯集的曲面或多重曲面"),
                    ("fr-FR", "Sélectionnez les surfaces ou polysurfaces à unir"),
                    ("de-DE", "Flächen oder Polyflächen zum Vereinigen wählen"),
                    ("it-IT", "Selezionare le superfici o polisuperfici da unire"),
                    ("es-ES", "Seleccione las superficies o polisuperficies a unir"),
                    ("cs-CZ", "Vyberte plochy nebo sdružené plochy ke sjednocení"),
                    ("pl-PL", "Wybierz powierzchnie lub polipowierzchnie do połączenia"),
                    ("pt-PT", "Selecione as superfícies ou polissuperfícies a unir"),
                    ("pt-BR", "Selecione as superfícies ou polissuperfícies a unir"),
                    ("ru-RU", "Выберите поверхности или полиповерхности для объединения")
                });
        }

            /// <summary>
            /// Sets the static Instance and registers the prompt texts before the command can run.
            /// </summary>
            public BooleanUnionSubSrfsCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public override string EnglishName => "BooleanUnionSubSrfs";

        public static BooleanUnionSubSrfsCommand Instance
        {
            get; private set;
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Returns Cancel without touching the document when the license check fails.
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            GetObject getFaces = new GetObject();
            getFaces.SetCommandPrompt(L.STR("Select faces"));
            getFaces.GeometryFilter = ObjectType.Surface;
            // Sub-object selection lets single faces of a polysurface be picked, and each
            // resulting ObjRef carries both the face and its owning object.
            getFaces.SubObjectSelect = true;
            getFaces.GetMultiple(1, 0);

            if (getFaces.CommandResult() != Result.Success)
                return getFaces.CommandResult();

            //
            // 선택한 페이스들의 정보
            // key: 해당 페이스가 속한 solid의 guid, value: 페이스 인덱스들의 리스트
            // key: 페이스 솔리드의 guid, value: 해당 솔리드의 RhinoObject
            //
            var brepToFace = new Dictionary<Guid, List<int>>();
            // Keeps one RhinoObject per owner Id, used later for its geometry, for the attributes
            // of the result, and for deletion.
            var rhinoObjectCache = new Dictionary<Guid, RhinoObject>();

            foreach (var objRef in getFaces.Objects())
            {
                var rhinoObject = objRef.Object();
                var face = objRef.Face();

                if (rhinoObject == null || face == null)
                    continue;

                // The first time an owner is seen, its index list and cache entry are created
                // together, so both dictionaries always share the same keys.
                if (!brepToFace.ContainsKey(rhinoObject.Id))
                {
                    brepToFace[rhinoObject.Id] = new List<int>();
                    rhinoObjectCache[rhinoObject.Id] = rhinoObject;
                }

                // A face picked twice is recorded once, so it is extracted only once.
                if (!brepToFace[rhinoObject.Id].Contains(face.FaceIndex))
                    brepToFace[rhinoObject.Id].Add(face.FaceIndex);
            }

            if (brepToFace.Count == 0)
            {
                return Result.Nothing;
            }


            // 페이스 추출 대상 솔리드는 두 번째 선택에서 자신의 얼굴을 피킹하지 못하도록 Custom filter로 제외.
            var exclude = new HashSet<Guid>(brepToFace.Keys);
            // Owners of the picked faces are rejected by the custom filter, so the second set
            // cannot include the solids being edited.
            GetObject getNewFaces = new ExcludingGetter(exclude);
            getNewFaces.SetCommandPrompt(L.STR("Select objects to union"));
            getNewFaces.GeometryFilter = ObjectType.Brep | ObjectType.Surface;
            // Preselection is off, so objects selected before the command are not taken as the
            // second set.
            getNewFaces.EnablePreSelect(false, true);
            getNewFaces.GetMultiple(1, 0);

            if (getNewFaces.CommandResult() != Result.Success)
                return getNewFaces.CommandResult();

            var addFaces = new List<Brep>();
            var addRhinoObjects = new List<RhinoObject>();

            foreach (var objRef in getNewFaces.Objects())
            {
                // The whole Brep of each second-set object is taken, not a single face.
                var face = objRef.Brep();
                var rhinoObject = objRef.Object();
                if (face == null || rhinoObject == null)
                    continue;
                addFaces.Add(face);
                addRhinoObjects.Add(rhinoObject);
            }


            if (addFaces.Count == 0)
            {
                return Result.Nothing;
            }

            double tolerance = doc.ModelAbsoluteTolerance;
      
            var facesFromSolids = new List<Brep>();   // 솔리드에서 꺼낸 떨어져있는 서피스들
            var origSolids = new List<Brep>();        // 페이스들을 제외한 순수 솔리드 부분들

            foreach (var pair in brepToFace)
            {
                // Extrusions are converted to a Brep. Other objects that are not a Brep are skipped,
                // so they add no faces and no remaining solid, but they are still deleted further down.
                var geometry = rhinoObjectCache[pair.Key].Geometry;
                var brep = geometry as Brep ?? (geometry as Extrusion)?.ToBrep();
                if (brep == null)
                    continue;

                var solidBrep = brep.DuplicateBrep();
                var indices = new List<int>(pair.Value);
                // Sorted ascending and then walked backwards, so the highest index is extracted
                // first. With faces 2 and 5, removing 5 first leaves face 2 at index 2, whereas
                // removing 2 first would shift the old face 5 to index 4.
                indices.Sort();

                // index 내림차순으로 추출함으로써 아래 인덱스에 영향을 주지 않도록.
                for (int k = indices.Count - 1; k >= 0; k--)
                {
                    // Indices outside the duplicate's current face range are skipped.
                    if (indices[k] < 0 || indices[k] >= solidBrep.Faces.Count)
                        continue;
                    Brep extracted = solidBrep.Faces.ExtractFace(indices[k]);
                    if (extracted != null)
                        facesFromSolids.Add(extracted);
                }

                // A solid whose every face was picked has nothing left to rejoin and contributes
                // only its faces.
                if (solidBrep.Faces.Count > 0)
                    origSolids.Add(solidBrep);
            }

            // If nothing could be extracted, the command returns Nothing and the document is
            // unchanged.
            if (facesFromSolids.Count == 0)
                return Result.Nothing;

            // 솔리드에서 꺼낸 페이스들을 합쳐본다.
            var joinedFaces = Brep.JoinBreps(facesFromSolids, tolerance);
            // When JoinBreps gives null, the separate extracted faces are used unjoined.
            var facesToUnion = new List<Brep>(joinedFaces != null ? joinedFaces : facesFromSolids.ToArray());

            // 다른 surface/polysurfaces를 합친다.
            facesToUnion.AddRange(addFaces);

            // The extracted faces and the second-set Breps are unioned together in one call.
            Brep[] unionResult = Brep.CreateBooleanUnion(facesToUnion, tolerance);

            if (unionResult == null || unionResult.Length == 0)
            {
                // A failed union returns before any document change, so the originals all remain.
                return Result.Failure;
            }

            //
            // 유니온한 결과와 페이스를 꺼낸 나머지 솔리드를 명시적으로 join


            var combined = new List<Brep>(unionResult);
            combined.AddRange(origSolids);

            // Joins the union result with the leftover solid parts. A null or empty join falls
            // back to adding every piece unjoined.
            var joinedFinal = Brep.JoinBreps(combined, tolerance);

            if (joinedFinal == null || joinedFinal.Length == 0)
            {
                joinedFinal = combined.ToArray();
            }

            // Redraw is off only around the document edits.
            doc.Views.RedrawEnabled = false;

            // Copies the attributes of the first owner in the dictionary's enumeration and applies
            // them to every added Brep.
            var firstAttributes = rhinoObjectCache[new List<Guid>(brepToFace.Keys)[0]].Attributes.Duplicate();

            foreach (var finalBrep in joinedFinal)
                doc.Objects.AddBrep(finalBrep, firstAttributes);

            // 원래 객체들 삭제
            foreach (var rhinoObject in rhinoObjectCache.Values)
                doc.Objects.Delete(rhinoObject, true);

            // Second-set objects are deleted as well, since their geometry is now part of the
            // union.
            foreach (var rhinoObject in addRhinoObjects)
                doc.Objects.Delete(rhinoObject, true);

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }

        /// <summary>
        /// Filters the second pick. It rejects any candidate whose object Id is among the face
        /// owners and lets a candidate with no object through.
        /// </summary>
        private class ExcludingGetter : GetObject
        {
            private readonly HashSet<Guid> _exclude;

            public ExcludingGetter(HashSet<Guid> exclude)
            {
                _exclude = exclude;
            }

            public override bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
            {
                return rhObject == null || !_exclude.Contains(rhObject.Id);
            }
        }
    }
}
