/*
 * Turns every block instance whose definition name starts with "LookAt::" so that it faces a
 * direction chosen per instance, here the active camera. LookAtBlocks finds the matching
 * definitions and their placed instances. RunCommand records the camera location once, then
 * OrientAll walks the instances, asks OrientXform for a turn about each insertion point, and
 * replaces each object with its turned copy. Only the horizontal part of the facing vector is
 * used, so blocks spin about world Z and never tilt.
 */
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using ZensaVan.Localization;

using System;
using System.Collections.Generic;

namespace galvaVex.LookAtCommands
{
    internal static class LookAtBlocks
    {
        public const string PREFIX = "LookAt";
        public const string SEPARATOR = "::";

        /// <summary>
        /// Returns the text after "LookAt::", or null when the name lacks that prefix; for example,
        /// "LookAt::Tree" gives "Tree" and "Tree" gives null, and that null is how the other
        /// helpers reject a definition.
        /// </summary>
        public static string ShortName(string s_blockName)
        {
            if (string.IsNullOrEmpty(s_blockName)) return null;

            if (!s_blockName.StartsWith(PREFIX + SEPARATOR)) return null;

            if (s_blockName.IndexOf(SEPARATOR) != PREFIX.Length) return null;

            return s_blockName.Substring(PREFIX.Length + SEPARATOR.Length);
        }

        public static List<InstanceDefinition> Definitions(RhinoDoc doc)
        {
            var result = new List<InstanceDefinition>();

            foreach (var instance in doc.InstanceDefinitions)
            {
                if (instance == null) continue;
                if (instance.IsDeleted) continue;
                if (ShortName(instance.Name) == null) continue;

                result.Add(instance);
            }

            // Every kept name shares the prefix, so this sort effectively orders the definitions
            // by short name, and Instances returns instances in that order.
            result.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));

            return result;
        }

        public static List<InstanceObject> Instances(RhinoDoc doc)
        {
            var result = new List<InstanceObject>();

            foreach (var definition in Definitions(doc))
            {
                var instances = definition.GetReferences(0);
                if (instances != null) result.AddRange(instances);
            }

            return result;
        }


        /// <summary>
        /// Short names are compared ignoring case, so "tree" matches a definition named
        /// "LookAt::Tree".
        /// </summary>
        public static bool NameExists(RhinoDoc doc, string s_shortName)
        {
            foreach (var definition in Definitions(doc))
            {
                if (string.Equals(ShortName(definition.Name),s_shortName,StringComparison.OrdinalIgnoreCase)) return true;
            }

            return false;
        }

        public static string FullName(string s_shortName)
        {
            return LookAtBlocks.PREFIX  + LookAtBlocks.SEPARATOR + s_shortName;

        }

    }

    public class LookAtCommand : Command
    {
        #region --- Localization ---

        private void RegisterLocalization()
        {
            L.RegSTR("No LookAt blocks", new (string, string)[] {
                ("en-US", "No LookAt block instances, please define block with LookAtSetBlock command."),
                ("ko-KR", "룩앳 블록이 없습니다. LookAtSetBlock 명령으로 블록은 먼저 정의하세요."),
                ("ja-JP", "LookAt ブロックのインスタンスがありません。先に LookAtSetBlock コマンドでブロックを定義してください。"),
                ("zh-CN", "没有 LookAt 图块实例，请先用 LookAtSetBlock 命令定义图块。"),
                ("zh-TW", "沒有 LookAt 圖塊實體，請先用 LookAtSetBlock 指令定義圖塊。"),
                ("fr-FR", "Aucune instance de bloc LookAt, définissez d'abord un bloc avec la commande LookAtSetBlock."),
                ("de-DE", "Keine LookAt-Blockinstanzen vorhanden. Block zuerst mit dem Befehl LookAtSetBlock definieren."),
                ("it-IT", "Nessuna istanza di blocco LookAt, definire prima un blocco con il comando LookAtSetBlock."),
                ("es-ES", "No hay instancias de bloque LookAt; defina primero un bloque con el comando LookAtSetBlock."),
                ("cs-CZ", "Žádné instance bloku LookAt, nejdříve definujte blok příkazem LookAtSetBlock."),
                ("pl-PL", "Brak instancji bloku LookAt, najpierw zdefiniuj blok poleceniem LookAtSetBlock."),
                ("pt-PT", "Não há instâncias de bloco LookAt; defina primeiro um bloco com o comando LookAtSetBlock."),
                ("pt-BR", "Não há instâncias de bloco LookAt; defina primeiro um bloco com o comando LookAtSetBlock."),
                ("ru-RU", "Нет экземпляров блока LookAt, сначала определите блок командой LookAtSetBlock.")
            });

        }

        private readonly Localizer L = Localizer.Create();

        #endregion
        
        /// <summary>
        /// The L field initializer runs before this body, so RegisterLocalization can already use
        /// it.
        /// </summary>
        public LookAtCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static LookAtCommand Instance { get; private set; }

        public override string EnglishName => "LookAt";

        /// <summary>
        /// The block's frame before placement has X along world X and Y along world -Y, so its
        /// normal (X cross Y) points down at (0,0,-1).
        /// </summary>
        internal static Plane BlockBasePlane()
        {
            return new Plane(Point3d.Origin, new Vector3d(1, 0, 0), new Vector3d(0,-1,0));
        }

        internal static Transform OrientXform(InstanceObject instance, Vector3d facing)
        {
            // 인스턴스 삽입점은 월드 원점이 아니라 배치된 각 객체 자신에 대해 얼라인 해야함.
            var instancePoint = instance.InsertionPoint;

            // "정면" 방향(상대 카메라의 방향) 을 벡터로 만듬
            var plainX = new Vector3d(facing.X,facing.Y,0);

            if (!plainX.Unitize()) // 거의 0벡터인 경우,
                return Transform.Identity; // 옮기지 않음

            // "정면"의 좌측 방향
            var plainY = plainX;
            plainY.Rotate(Math.PI / 2, Vector3d.ZAxis); // 카메라 정면을 기준으로 좌측 방향

            // "정면" 기준 원점을 가진 좌표 -> 인스턴스 삽입 점으로 이동하면서 객체가 바라보는 면으로 재설정
            var plain = new Plane(Point3d.Origin, new Point3d(plainY), new Point3d(plainX)); // 고정 좌표계 설정 (원점, X축 방향, Y축 방향)


            // The plane above has X = plainY and Y = plainX, so its normal also points down, like
            // BlockBasePlane; for example, facing (0,5,3) gives plainX (0,1,0) and plainY
            // (-1,0,0).
            plain.Origin = instancePoint;

            var faceP = BlockBasePlane(); // 회전을 고려하지 않은 초기 블록 좌표계

            // The base frame is carried through the instance's current transform, so the result is
            // relative to how the block already sits; with both origins at the insertion point,
            // PlaneToPlane is a pure turn that swings the block's current -Y side onto the facing
            // direction.
            faceP.Transform(instance.InstanceXform);
            faceP.Origin = instancePoint;


            return Transform.PlaneToPlane(faceP, plain);
        }

        /// <summary>
        /// perInstanceFacing gives each instance its facing vector; with no LookAt instances, this
        /// returns Nothing and leaves the document unchanged.
        /// </summary>
        internal static Result OrientAll(RhinoDoc doc, Localizer L, Func<InstanceObject, Vector3d> perInstanceFacing)
        {
            var instances = LookAtBlocks.Instances(doc);

            if (instances.Count == 0)
            {
                RhinoApp.WriteLine(L.STR("No LookAt blocks"));
                return Result.Nothing;
            }

            doc.Views.RedrawEnabled = false;

            foreach (var instance in instances)
            {
                var xform = OrientXform(instance, perInstanceFacing(instance));

                if (!xform.IsValid) continue;
                // This skips the identity that OrientXform returns when the facing has no
                // horizontal part.
                if (xform.Equals(Transform.Identity)) continue;

                // The true argument replaces the original object with its turned copy; the list is
                // built before the loop, so each instance is turned once.
                doc.Objects.Transform(instance.Id, xform, true);
            }

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }


        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

            RhinoView view = doc.Views.ActiveView;

            if (view == null) return Result.Failure;

            Point3d cameraLocation = view.ActiveViewport.CameraLocation;

            // The facing vector runs from each insertion point to one fixed camera location, so
            // all blocks turn toward the same point; a block directly below or above the camera
            // stays as it is.
            return OrientAll(doc, L, (instance) => cameraLocation - instance.InsertionPoint);
        }
    }
}
