/*
 * Draws lines normal to a picked mesh in a loop. After one mesh is chosen, each pass takes a start
 * point on that mesh, finds the nearest face, and offers an end point held to that face's normal,
 * then adds and selects the line. The loop ends at the first cancelled or empty pick or failed
 * step. Every such exit reports success and keeps the lines already added.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;
using System;
using galvaVex.Utilities;

namespace galvaVex.MeshCommands
{
    public class LineNormalToMeshCommand : Rhino.Commands.Command
    {
        #region --- Localization ---
        private void RegisterLocalization()
        {
            L.RegSTR("Select mesh", new (string, string)[] {
                ("en-US", "Select mesh for nomal line"),
                ("ko-KR", "법선을 위한 메시 선택"),
                ("ja-JP", "法線用のメッシュを選択"),
                ("zh-CN", "选择用于法线的网格"),
                ("zh-TW", "選取用於法線的網格"),
                ("fr-FR", "Sélectionnez le maillage pour la ligne normale"),
                ("de-DE", "Netz für Normalenlinie wählen"),
                ("it-IT", "Selezionare la mesh per la linea normale"),
                ("es-ES", "Seleccione la malla para la línea normal"),
                ("cs-CZ", "Vyberte síť pro normálu"),
                ("pl-PL", "Wybierz siatkę dla linii normalnej"),
                ("pt-PT", "Selecione a malha para a linha normal"),
                ("pt-BR", "Selecione a malha para a linha normal"),
                ("ru-RU", "Выберите сетку для линии нормали")
            });

            L.RegSTR("Start of line", new (string, string)[] {
                ("en-US", "Start of line"),
                ("ko-KR", "직선의 시작점"),
                ("ja-JP", "線の始点"),
                ("zh-CN", "直线起点"),
                ("zh-TW", "直線起點"),
                ("fr-FR", "Début de la ligne"),
                ("de-DE", "Anfang der Linie"),
                ("it-IT", "Inizio della linea"),
                ("es-ES", "Inicio de la línea"),
                ("cs-CZ", "Začátek úsečky"),
                ("pl-PL", "Początek linii"),
                ("pt-PT", "Início da linha"),
                ("pt-BR", "Início da linha"),
                ("ru-RU", "Начало линии")
            });

            L.RegSTR("End of line", new (string, string)[] {
                ("en-US", "End of line"),
                ("ko-KR", "직선의 끝점"),
                ("ja-JP", "線の終点"),
                ("zh-CN", "直线终点"),
                ("zh-TW", "直線終點"),
                ("fr-FR", "Fin de la ligne"),
                ("de-DE", "Ende der Linie"),
                ("it-IT", "Fine della linea"),
                ("es-ES", "Fin de la línea"),
                ("cs-CZ", "Konec úsečky"),
                ("pl-PL", "Koniec linii"),
                ("pt-PT", "Fim da linha"),
                ("pt-BR", "Fim da linha"),
                ("ru-RU", "Конец линии")
            });
        }

        private readonly Localizer L = Localizer.Create();

        #endregion

        public LineNormalToMeshCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static LineNormalToMeshCommand Instance { get; private set; }

        public override string EnglishName => "LineNormalToMesh";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

            // The false argument makes the pick required, so pressing Enter to pick nothing is not
            // accepted.
            var get = RhinoGet.GetOneObject(L.STR("Select mesh"), false, ObjectType.Mesh, out var meshRef);
            if (get != Result.Success || meshRef == null) return get;

            var mesh = meshRef.Mesh();
            if (mesh == null) return Result.Failure;

            // Face normals are computed only when their count differs from the face count, so the
            // lookup by face index below has an entry for every face.
            if (mesh.FaceNormals.Count != mesh.Faces.Count) mesh.FaceNormals.ComputeFaceNormals();

            Point3d startPoint;

            while (true)
            {
                // The true argument lets the user press Enter here; any result other than Success
                // ends the command.
                if (RhinoGet.GetPointOnMesh(doc, meshRef.ObjectId, L.STR("Start of line"), true, out startPoint ) != Result.Success) return Result.Success;

                // A maximum distance of 0 puts no limit on the search; the normal comes from the
                // face found, so the line follows that flat face rather than a blended vertex
                // normal.
                var mp = mesh.ClosestMeshPoint(startPoint, 0);
                if (mp == null) return Result.Success;

                Vector3d normal = mesh.FaceNormals[mp.FaceIndex];

                // Unitize fails on a zero normal from a degenerate face, and that failure ends the
                // loop.
                if (!normal.Unitize()) return Result.Success;

                var gp = new GetPoint();

                gp.SetCommandPrompt(L.STR("End of line"));
                gp.DrawLineFromPoint(startPoint, false);
                // The one-unit line gives only the direction: the picked point is held to the line
                // through startPoint along the normal, while the rubber-band line previews the
                // result.
                gp.Constrain(new Line(startPoint, startPoint + normal));

                if (gp.Get() != GetResult.Point) return Result.Success;

                var endPoint = gp.Point();

                // A pick at the start point itself would give a zero-length line, so it ends the
                // loop instead.
                if ((endPoint - startPoint).IsTiny()) return Result.Success;

                var id = doc.Objects.AddLine(startPoint, endPoint);

                if (id == Guid.Empty) return Result.Success;

                // Each new line is added to the selection, so lines from earlier passes stay
                // selected, and the loop goes back for the next start point.
                doc.Objects.Select(id, true);
                doc.Views.Redraw();
            }
        }
    }
}
