/*
 * Drops selected objects onto chosen surfaces or polysurfaces. The user first picks the objects to
 * move and then the target breps. Each object is translated so that the bottom center of its
 * bounding box lands on the highest point where projecting that point along the Z axis meets any
 * target. Objects whose box is invalid, or whose projection misses every target, stay where they
 * are. Redraw is suspended during the moves and restored afterwards.
 */
#pragma warning disable 1591

using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input.Custom;
using ZensaVan.Localization;

namespace galvaVex.LookAtCommands
{
    public class LookAtProjectZCommand : Command
    {
        private readonly Localizer L = Localizer.Create();

        /// <summary>
        /// Records itself in Instance and registers the prompt strings used by RunCommand.
        /// </summary>
        public LookAtProjectZCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static LookAtProjectZCommand Instance
        {
            get; private set;
        }

        public override string EnglishName
        {
            get { return "LookAtProjectZ"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!Utilities.LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            GetObject getObjects = new GetObject();
            getObjects.SetCommandPrompt(L.STR("Select objects to place"));
            // Accepts at least one object with no upper limit; a cancel or any other non-success
            // result is returned as is.
            getObjects.GetMultiple(1, 0);
            if (getObjects.CommandResult() != Result.Success)
                return getObjects.CommandResult();

            List<RhinoObject> objects = new List<RhinoObject>();
            foreach (ObjRef objRef in getObjects.Objects())
            {
                RhinoObject ro = objRef.Object();
                // References that no longer resolve to an object are dropped.
                if (ro != null)
                    objects.Add(ro);
            }

            GetObject getSurfaces = new GetObject();
            getSurfaces.SetCommandPrompt(L.STR("Select target"));
            // Targets are limited to surfaces and breps, the kinds of geometry
            // ProjectPointsToBreps takes.
            getSurfaces.GeometryFilter = ObjectType.Surface | ObjectType.Brep;
            // Preselection is turned off, so the target prompt always asks for a fresh pick
            // instead of taking objects that are already selected.
            getSurfaces.EnablePreSelect(false, true);
            getSurfaces.GetMultiple(1, 0);
            if (getSurfaces.CommandResult() != Result.Success)
                return getSurfaces.CommandResult();

            List<Brep> surfaces = new List<Brep>();
            foreach (ObjRef objRef in getSurfaces.Objects())
            {
                Brep brep = objRef.Brep();
                if (brep != null)
                    surfaces.Add(brep);
            }
            // With no usable target, no object is moved and the command returns Nothing.
            if (surfaces.Count == 0)
                return Result.Nothing;

            double tol = doc.ModelAbsoluteTolerance;
            doc.Views.RedrawEnabled = false;
            foreach (RhinoObject rhinoObject in objects)
            {
                // true requests an accurate world-space box, so the bottom center follows the
                // actual geometry rather than a loose estimate.
                BoundingBox bbox = rhinoObject.Geometry.GetBoundingBox(true);
                if (!bbox.IsValid)
                    continue;

                // Center of the box's bottom face (middle of X and Y, lowest Z); this is the point
                // that gets placed on the target.
                Point3d bottomCenter = new Point3d(
                    (bbox.Min.X + bbox.Max.X) / 2.0,
                    (bbox.Min.Y + bbox.Max.Y) / 2.0,
                    bbox.Min.Z);

                // Projects one point along the Z axis against all targets at once, so the hits can
                // come from several breps or faces.
                Point3d[] hits = Intersection.ProjectPointsToBreps(
                    surfaces, new Point3d[] { bottomCenter }, Vector3d.ZAxis, tol);
                if (hits == null || hits.Length == 0)
                    continue;

                // Prefer the highest hit.
                Point3d target = hits[0];
                foreach (Point3d hit in hits)
                {
                    if (hit.Z > target.Z)
                        target = hit;
                }

                // Moves the object by the offset from its bottom center to the chosen hit, and the
                // original is deleted and replaced by the moved copy. For example, bottomCenter
                // (5,5,10) with hits at Z 2 and 7 picks Z 7 and moves the object by (0,0,-3).
                doc.Objects.Transform(rhinoObject.Id, Transform.Translation(target - bottomCenter), true);
            }
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }
        /// <summary>
        /// Registers the prompt texts; the keys match the L.STR calls in RunCommand.
        /// </summary>
        private void RegisterLocalization()
        {
            L.RegSTR("Select objects to place", new[] {
                ("en-US", "Select objects to place on surfaces."),
                ("ko-KR", "서피스 위에 위치시킬 개체들을 선택하세요."),
                ("ja-JP", "サーフェス上に配置するオブジェクトを選択。"),
                ("zh-CN", "选择要放置到曲面上的物件。"),           // Simplified Chinese
                ("zh-TW", "選擇要放置到曲面上的物件。"),           // Traditional Chinese
                ("fr-FR", "Sélectionnez les objets à placer sur les surfaces."),   // French
                ("de-DE", "Objekte wählen, die auf Flächen platziert werden."),   // German
                ("it-IT", "Selezionare gli oggetti da posizionare sulle superfici."),           // Italian
                ("es-ES", "Seleccione los objetos que se colocarán sobre superficies."),          // Spanish
                ("cs-CZ", "Vyberte objekty k umístění na plochy."),                // Czech
                ("pl-PL", "Wybierz obiekty do umieszczenia na powierzchniach."),                 // Polish
                ("pt-PT", "Selecione os objetos a colocar sobre superfícies."),             // Portuguese (Portugal)
                ("pt-BR", "Selecione os objetos a colocar sobre superfícies."),             // Portuguese (Brazil)
                ("ru-RU", "Выберите объекты для размещения на поверхностях.")              // Russian
            });
            L.RegSTR("Select target", new[] {
                ("en-US", "Selelct target objects to place on"),
                ("ko-KR", "개체들을 올려놓을 대상 개체를 선택해세요."),
                ("ja-JP", "配置先のオブジェクトを選択"),
                ("zh-CN", "选择要放置于其上的目标物件"),          // Simplified Chinese
                ("zh-TW", "選擇要放置於其上的目標物件"),          // Traditional Chinese
                ("fr-FR", "Sélectionnez les objets cibles sur lesquels placer"),  // French
                ("de-DE", "Zielobjekte wählen, auf denen platziert wird"),  // German
                ("it-IT", "Selezionare gli oggetti di destinazione su cui posizionare"),          // Italian
                ("es-ES", "Seleccione los objetos de destino sobre los que colocar"),         // Spanish
                ("cs-CZ", "Vyberte cílové objekty, na které umístit"),               // Czech
                ("pl-PL", "Wybierz obiekty docelowe, na których umieścić"),                // Polish
                ("pt-PT", "Selecione os objetos de destino sobre os quais colocar"),            // Portuguese (Portugal)
                ("pt-BR", "Selecione os objetos de destino sobre os quais colocar"),            // Portuguese (Brazil)
                ("ru-RU", "Выберите целевые объекты для размещения")             // Russian
            });
        }
    }
}
