/*
 * Slices the user's selected curves, surfaces, polysurfaces, extrusions, SubDs and meshes with a
 * plane picked from two or three points, replacing each object the plane actually divides with its
 * pieces. RunCommand collects the objects, AskPlane loops until the picks give a valid plane, and
 * Knife builds one planar Brep large enough to cross all of them. Each object then goes to a
 * splitter chosen by geometry type: curves are split at their plane intersections, meshes by the
 * plane and then capped if they were closed, and everything else is converted to a Brep, cut by
 * the shared knife and capped if it was solid. Every piece is added with the original's attributes
 * before the original is deleted, while view redraw is off.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Collections.Generic;
using galvaVex.Utilities;
using ZensaVan.Localization;

// SplitPlanar — slice selected objects with a picked plane.
namespace galvaVex.SolidCommands
{
   public class SplitPlanarCommand : Command
   {
      /// <summary>
      /// Registers each key with its per-culture text; the keys must match the literal strings
      /// later passed to L.STR in RunCommand and AskPlane.
      /// </summary>
      private void RegisterLocalization()
      {
         L.RegSTR("Select objects", new[]
         {
            ("en-US", "Select objects to slice"),
            ("ko-KR", "자를 개체를 선택하세요"),
            ("ja-JP", "スライスするオブジェクトを選択"),
            ("zh-CN", "选择要切片的物件"),
            ("zh-TW", "選取要切片的物件"),
            ("fr-FR", "Sélectionnez les objets à trancher"),
            ("de-DE", "Zu schneidende Objekte wählen"),
            ("it-IT", "Selezionare gli oggetti da sezionare"),
            ("es-ES", "Seleccione los objetos a seccionar"),
            ("cs-CZ", "Vyberte objekty k rozříznutí"),
            ("pl-PL", "Wybierz obiekty do przecięcia"),
            ("pt-PT", "Selecione os objetos a seccionar"),
            ("pt-BR", "Selecione os objetos a seccionar"),
            ("ru-RU", "Выберите объекты для сечения")
         });
         L.RegSTR("Start of plane", new[]
         {
            ("en-US", "Start of cutting plane"),
            ("ko-KR", "자르는 평면의 시작점"),
            ("ja-JP", "切断平面の始点"),
            ("zh-CN", "切割平面的起点"),
            ("zh-TW", "切割平面的起點"),
            ("fr-FR", "Début du plan de coupe"),
            ("de-DE", "Start der Schnittebene"),
            ("it-IT", "Inizio del piano di taglio"),
            ("es-ES", "Inicio del plano de corte"),
            ("cs-CZ", "Začátek řezné roviny"),
            ("pl-PL", "Początek płaszczyzny cięcia"),
            ("pt-PT", "Início do plano de corte"),
            ("pt-BR", "Início do plano de corte"),
            ("ru-RU", "Начало секущей плоскости")
         });
         L.RegSTR("End of plane", new[]
         {
            ("en-US", "End of cutting plane"),
            ("ko-KR", "자르는 평면의 끝점"),
            ("ja-JP", "切断平面の終点"),
            ("zh-CN", "切割平面的终点"),
            ("zh-TW", "切割平面的終點"),
            ("fr-FR", "Fin du plan de coupe"),
            ("de-DE", "Ende der Schnittebene"),
            ("it-IT", "Fine del piano di taglio"),
            ("es-ES", "Fin del plano de corte"),
            ("cs-CZ", "Konec řezné roviny"),
            ("pl-PL", "Koniec płaszczyzny cięcia"),
            ("pt-PT", "Fim do plano de corte"),
            ("pt-BR", "Fim do plano de corte"),
            ("ru-RU", "Конец секущей плоскости")
         });
         // The Enter behaviour this prompt promises is implemented in AskPlane through
         // AcceptNothing and the construction-plane Z axis.
         L.RegSTR("Third point", new[]
         {
            ("en-US", "Third point (press Enter to stand the plane up)"),
            ("ko-KR", "세 번째 점 (엔터를 누르면 평면을 세웁니다)"),
            ("ja-JP", "3点目 (Enter で平面を垂直に立てる)"),
            ("zh-CN", "第三点(按 Enter 使平面竖直)"),
            ("zh-TW", "第三點(按 Enter 使平面直立)"),
            ("fr-FR", "Troisième point (Entrée pour dresser le plan)"),
            ("de-DE", "Dritter Punkt (Eingabe, um die Ebene aufzurichten)"),
            ("it-IT", "Terzo punto (Invio per rendere verticale il piano)"),
            ("es-ES", "Tercer punto (Intro para levantar el plano)"),
            ("cs-CZ", "Třetí bod (Enter postaví rovinu do svislé polohy)"),
            ("pl-PL", "Trzeci punkt (Enter ustawia płaszczyznę pionowo)"),
            ("pt-PT", "Terceiro ponto (Enter para endireitar o plano)"),
            ("pt-BR", "Terceiro ponto (Enter para endireitar o plano)"),
            ("ru-RU", "Третья точка (Enter — поставить плоскость вертикально)")
         });
         // Printed by AskPlane when the three points give an invalid Plane, after which all three
         // points are picked again.
         L.RegSTR("Colinear", new[]
         {
            ("en-US", "Picked 3 points lie on a straight line. Pick points again."),
            ("ko-KR", "선택한 3점이 일직선에 놓여 있습니다. 점을 다시 선택하세요."),
            ("ja-JP", "選択した3点が一直線上にあります。点を選び直してください。"),
            ("zh-CN", "所选的 3 个点在一条直线上。请重新选点。"),
            ("zh-TW", "所選的 3 個點在一條直線上。請重新選點。"),
            ("fr-FR", "Les 3 points choisis sont alignés. Choisissez de nouveau les points."),
            ("de-DE", "Die 3 gewählten Punkte liegen auf einer Geraden. Punkte erneut wählen."),
            ("it-IT", "I 3 punti scelti sono allineati. Selezionare di nuovo i punti."),
            ("es-ES", "Los 3 puntos elegidos están alineados. Vuelva a elegir los puntos."),
            ("cs-CZ", "Tři zvolené body leží na přímce. Zvolte body znovu."),
            ("pl-PL", "Trzy wybrane punkty leżą na jednej prostej. Wybierz punkty ponownie."),
            ("pt-PT", "Os 3 pontos escolhidos estão numa linha reta. Escolha os pontos novamente."),
            ("pt-BR", "Os 3 pontos escolhidos estão numa linha reta. Escolha os pontos novamente."),
            ("ru-RU", "Три выбранные точки лежат на одной прямой. Выберите точки заново.")
         });
      }

      // Localization object
      private readonly Localizer L = Localizer.Create();
      /// <summary>
      /// Field initializers run before this body, so L already exists when RegisterLocalization
      /// uses it.
      /// </summary>
      public SplitPlanarCommand()
      {
         Instance = this;
         RegisterLocalization();
      }
      /// <summary>
      /// Holds whichever instance was constructed last.
      /// </summary>
      public static SplitPlanarCommand Instance { get; private set; }

      public override string EnglishName => "SplitPlanar";

      protected override Result RunCommand(RhinoDoc doc, RunMode mode)
      {
         // A failed license check ends the command with Cancel before any selection prompt.
         if (!LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

         #region Select objects
         var go = new GetObject();
         go.SetCommandPrompt(L.STR("Select objects"));  //"Select objects to slice"
         // Surface, SubD and Extrusion have no splitter of their own; the dispatch loop sends them
         // to SplitBrep, which converts them with AsBrep.
         go.GeometryFilter = ObjectType.Curve | ObjectType.Surface | ObjectType.Brep
                           | ObjectType.Mesh | ObjectType.SubD | ObjectType.Extrusion;
         // Requires at least one object; a maximum of 0 places no upper limit.
         go.GetMultiple(1, 0);
         if (go.CommandResult() != Result.Success) return go.CommandResult();

         var objects = new List<RhinoObject>();
         // References whose object cannot be resolved are skipped; if none resolve, the command
         // fails.
         foreach (ObjRef or in go.Objects())
         {
            RhinoObject ro = or.Object();
            if (ro != null) objects.Add(ro);
         }
         if (objects.Count == 0) return Result.Failure;
         #endregion

         #region Pick plane
         Result prc = AskPlane(doc, out Plane plane);
         if (prc != Result.Success) return prc;
         #endregion

         #region Split
         double tol = doc.ModelAbsoluteTolerance;

         // deselect so we don't select new objects after this command.
         doc.Objects.UnselectAll();
         // Stops each add and delete from repainting; it is turned back on, with one redraw, after
         // the loop.
         doc.Views.RedrawEnabled = false;

         // Built once from the bounding boxes of all objects, curves and meshes included, so every
         // Brep is cut by the same surface. It can be null, in which case SplitBrep leaves every
         // Brep unchanged.
         var knife = Knife(objects, plane, tol);   // shared knife for breps

         foreach (RhinoObject ro in objects)
         {
            // Curves and meshes are matched here; every other selected type reaches SplitBrep.
            if (ro.Geometry is Curve)
               SplitCurve(doc, ro, plane, tol);
            else if (ro.Geometry is Mesh)
               SplitMesh(doc, ro, plane, tol);
            else
               SplitBrep(doc, ro, knife, tol);
         }

         doc.Views.RedrawEnabled = true;
         doc.Views.Redraw();
         #endregion
         return Result.Success;
      }

      // Pick points to build the cutting plane.
      
      private Result AskPlane(RhinoDoc doc, out Plane plane)
      {
         // Gives the out value a definite value on the cancel paths, which return before a plane
         // is built.
         plane = Plane.Unset;
         // Only its Z axis is used, as the direction for the Enter case of the third point.
         Plane seed = doc.Views.ActiveView != null
                    ? doc.Views.ActiveView.ActiveViewport.ConstructionPlane()
                    : Plane.WorldXY;

         // Each pass asks for all three points again; any result other than a point on the first
         // two picks ends with Cancel.
         while (true)
         {
            var gp = new GetPoint();
            //"Start of cutting plane"
            gp.SetCommandPrompt(L.STR("Start of plane"));
            if (gp.Get() != GetResult.Point) return Result.Cancel;
            Point3d pt0 = gp.Point();

            var gp2 = new GetPoint();
            //"End of cutting plane"
            gp2.SetCommandPrompt(L.STR("End of plane"));
            // Rubber-bands from the first point so the user sees the line the plane will contain.
            gp2.SetBasePoint(pt0, false);
            gp2.DrawLineFromPoint(pt0, true);
            if (gp2.Get() != GetResult.Point) return Result.Cancel;
            Point3d pt1 = gp2.Point();

            var gp3 = new GetPoint();
            // "Third point (press Enter to stand the plane up)"
            gp3.SetCommandPrompt(L.STR("Third point"));
            gp3.SetBasePoint(pt1, false);
            // Lets Enter return Nothing instead of failing; Cancel still aborts, and any non-point
            // result other than Cancel falls through to the stand-up case.
            gp3.AcceptNothing(true);
            GetResult r3 = gp3.Get();
            if (r3 == GetResult.Cancel) return Result.Cancel;

            // Example: pt0 (0,0,0), pt1 (10,0,0) and Enter with a WorldXY construction plane give
            // pt2 (10,0,1), so the plane passes through both picks and stands vertical, its X axis
            // along the picked line.
            Point3d pt2 = (r3 == GetResult.Point)
                        ? gp3.Point()
                        : pt1 + seed.ZAxis;     // Enter → stand plane up

            var pl = new Plane(pt0, pt1, pt2);
            // Identical or colinear points, including a picked line parallel to the
            // construction-plane Z axis when Enter is used, give an invalid plane and another
            // round of picks.
            if (pl.IsValid) { plane = pl; return Result.Success; }
            // "Colinear" — picked 3 points lie on a straight line.
            RhinoApp.WriteLine(L.STR("Colinear"));
        }
      }

      // One oversized planar surface, reused to slice every
      // brep object consistently.
      
      private static Brep Knife(List<RhinoObject> v_objects, Plane plane, double tol)
      {
         // Boxes are measured in the cutting plane's frame, so their Min and Max X and Y serve
         // directly as the surface's intervals.
         BoundingBox combinedBox = BoundingBox.Empty;
         foreach (RhinoObject ro in v_objects)
            if (ro.Geometry != null) combinedBox.Union(ro.Geometry.GetBoundingBox(plane));
         // An empty union, when no object has geometry, yields no knife.
         if (!combinedBox.IsValid) return null;

         // Pads every side by a tenth of the box diagonal plus one unit; a diagonal of 100 gives a
         // margin of 11, and a zero-size box still gets 1.
         double size = combinedBox.Diagonal.Length * 0.1 + 1.0;

         var planeSurface = new PlaneSurface(plane,
            new Interval(combinedBox.Min.X - size, combinedBox.Max.X + size),
            new Interval(combinedBox.Min.Y - size, combinedBox.Max.Y + size));

         return planeSurface.ToBrep();
      }

      // Curves keep their type: Curve already carries Split(doubles).
      
      private static void SplitCurve(RhinoDoc doc, RhinoObject obj, Plane plane, double tol)
      {
         if (!(obj.Geometry is Curve C)) return;

         Rhino.Geometry.Intersect.CurveIntersections xsec =
             Rhino.Geometry.Intersect.Intersection.CurvePlane(C, plane, tol);
         // A plane that misses the curve leaves it unchanged.
         if (xsec == null || xsec.Count == 0) return;

         var t_pars = new List<double>();
         // ParameterA is the parameter on the curve being split, so the list holds the split
         // locations along C.
         foreach (var ev in xsec) t_pars.Add(ev.ParameterA);
         if (t_pars.Count == 0) return;

         Curve[] pieces = C.Split(t_pars);          // native IEnumerable<double>
         // Fewer than two pieces means the plane did not divide the curve, so the original stays.
         if (pieces == null || pieces.Length < 2) return;

         // Pieces are added before the original is deleted, and each keeps its layer, colour and
         // other attributes.
         foreach (Curve c in pieces)
            doc.Objects.Add(c, obj.Attributes);
         doc.Objects.Delete(obj, quiet: true);
      }

      // Breps split against the knife; closed pieces are capped back into
      // solids.
      
      private static void SplitBrep(RhinoDoc doc, RhinoObject obj, Brep knife, double tol)
      {
         if (knife == null) return;

         // Surface-ish types (Extrusion, Plane surface, NurbsSurface, SubD)
         // split as their Brep form; Split returns Breps anyway.
         Brep brep = AsBrep(obj);
         // Types that AsBrep cannot convert are left as they are.
         if (brep == null) return;

         // Read before splitting because the pieces themselves are open along the cut.
         bool was_solid = brep.IsSolid;

         Brep[] pieces = brep.Split(knife, tol);
         if (pieces == null || pieces.Length < 2) return;

         foreach (Brep piece in pieces)
         {
            // A piece of a closed solid is open along the cut; cap it.
            Brep cut = was_solid ? (piece.CapPlanarHoles(tol) ?? piece) : piece;
            // Capping can leave a closed piece with normals pointing inward; flipping turns them
            // outward.
            if (cut.SolidOrientation == BrepSolidOrientation.Inward)
               cut.Flip();

            doc.Objects.AddBrep(cut, obj.Attributes);
         }
         doc.Objects.Delete(obj, quiet: true);
      }

      // treats Mesh separately
      private static void SplitMesh(RhinoDoc doc, RhinoObject obj, Plane plane, double tol)
      {
         if (!(obj.Geometry is Mesh mesh)) return;
         // An empty intersection means the plane misses the mesh, so Split is not attempted.
         var cut = Rhino.Geometry.Intersect.Intersection.MeshPlane(mesh, plane);
         if (cut == null || cut.Length == 0) return;   // plane misses mesh
         Mesh[] pieces = mesh.Split(plane);
         if (pieces == null || pieces.Length < 2) return;

         // Closedness is taken from the original mesh; its pieces are open along the cut.
         bool closed = mesh.IsClosed;
         foreach (Mesh p in pieces)
         {
            Mesh piece = closed ? Capped(p, tol) : p;
            doc.Objects.AddMesh(piece, obj.Attributes);
         }
         doc.Objects.Delete(obj, quiet: true);
      }
      private static Mesh Capped(Mesh piece, double tol)
      {
         // Each naked boundary comes back as a polyline; a piece with none needs no cap.
         Polyline[] naked = piece.GetNakedEdges();
         if (naked == null || naked.Length == 0) return piece;

         // Caps are appended to a duplicate so the unchanged piece can be returned if no loop can
         // be filled.
         Mesh kept = piece.DuplicateMesh();
         bool capped = false;
         foreach (var poly in naked)
         {
            // Only closed loops can be filled; open boundaries are skipped.
            if (poly == null || !poly.IsClosed) continue;
            var quad = Mesh.CreateFromClosedPolyline(poly);
            if (quad == null) continue;
            kept.Append(quad);
            capped = true;
         }
         // With no cap added, the duplicate is discarded.
         if (!capped) return piece;

         // An angle of pi lets coincident vertices weld whatever the crease angle, joining cap and
         // piece along the seam.
         kept.Weld(System.Math.PI);     // stitch the cap seam closed
         // Makes face orientation consistent across the appended caps, then Compact drops unused
         // vertices.
         kept.UnifyNormals();
         kept.Compact();
         return kept;
      }

      /// <summary>
      /// Extrusion is tested before Surface because Extrusion derives from Surface, so swapping the
      /// checks would send extrusions through CreateFromSurface. Geometry of any other type returns
      /// null.
      /// </summary>
      private static Brep AsBrep(RhinoObject obj)
      {
         GeometryBase g = obj.Geometry;
         if (g is Brep b) return b;
         if (g is Extrusion e) return e.ToBrep();
         if (g is SubD sd) return sd.ToBrep(SubDToBrepOptions.DefaultPacked);
         if (g is Surface s) return Rhino.Geometry.Brep.CreateFromSurface(s);
         return null;
      }
   }
}
