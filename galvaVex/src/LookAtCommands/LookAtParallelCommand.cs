/*
 * Turns every LookAt instance to face along the active view's direction. The vector from the
 * camera target back to the camera location is computed once and handed to LookAtCommand.OrientAll
 * through a function that returns it for every input. All instances therefore share one
 * orientation rather than each facing the camera point. License validation comes first, and a
 * missing active view fails the command.
 */
#pragma warning disable 1591

using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using ZensaVan.Localization;

namespace galvaVex.LookAtCommands
{
    /// <summary>
    /// Orients every LookAt instance along the active view's camera direction.
    /// </summary>
    public class LookAtParallelCommand : Command
    {
        private readonly Localizer L = Localizer.Create();

        /// <summary>
        /// Records itself in Instance and registers its strings before any run.
        /// </summary>
        public LookAtParallelCommand()
        {
            Instance = this;
            RegisterLocalization();
        }

        public static LookAtParallelCommand Instance
        {
            get; private set;
        }

        public override string EnglishName
        {
            get { return "LookAtParallel"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!Utilities.LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            RhinoView view = doc.Views.ActiveView;
            // With no active view there is no camera to read, so the command fails before touching
            // any object.
            if (view == null)
                return Result.Failure;

            Point3d cameraLocation = view.ActiveViewport.CameraLocation;
            Point3d cameraTarget = view.ActiveViewport.CameraTarget;
            // Points from the target toward the camera and is not normalized. Its length is the
            // camera-to-target distance: camera (0,-10,5) and target (0,0,5) give (0,-10,0).
            Vector3d facing = cameraLocation - cameraTarget;

            // The lambda ignores its argument, so every instance receives the same vector. This
            // command's localizer, holding the key registered below, is passed along as well.
            return LookAtCommand.OrientAll(doc, L, _ => facing);
        }
        /// <summary>
        /// Registers the "No LookAt blocks" text in this command's own localizer, under the same
        /// key the other LookAt commands use.
        /// </summary>
        private void RegisterLocalization()
        {
            L.RegSTR("No LookAt blocks", new[] {
                ("en-US", "No LookAt block instances, please define block with LookAtSetBlock command."),
                ("ko-KR", "룩앳 블록이 없습니다. LookAtSetBlock 명령으로 블록은 먼저 정의하세요."),
                ("ja-JP", "LookAt ブロックのインスタンスがありません。先に LookAtSetBlock コマンドでブロックを定義してください。"),
                ("zh-CN", "没有 LookAt 图块实例，请先用 LookAtSetBlock 命令定义图块。"),          // Simplified Chinese
                ("zh-TW", "沒有 LookAt 圖塊實體，請先用 LookAtSetBlock 指令定義圖塊。"),          // Traditional Chinese
                ("fr-FR", "Aucune instance de bloc LookAt, définissez d'abord un bloc avec la commande LookAtSetBlock."),   // French
                ("de-DE", "Keine LookAt-Blockinstanzen vorhanden. Block zuerst mit dem Befehl LookAtSetBlock definieren."),   // German
                ("it-IT", "Nessuna istanza di blocco LookAt, definire prima un blocco con il comando LookAtSetBlock."),       // Italian
                ("es-ES", "No hay instancias de bloque LookAt; defina primero un bloque con el comando LookAtSetBlock."),      // Spanish
                ("cs-CZ", "Žádné instance bloku LookAt, nejdříve definujte blok příkazem LookAtSetBlock."),                    // Czech
                ("pl-PL", "Brak instancji bloku LookAt, najpierw zdefiniuj blok poleceniem LookAtSetBlock."),                  // Polish
                ("pt-PT", "Não há instâncias de bloco LookAt; defina primeiro um bloco com o comando LookAtSetBlock."),         // Portuguese (Portugal)
                ("pt-BR", "Não há instâncias de bloco LookAt; defina primeiro um bloco com o comando LookAtSetBlock."),         // Portuguese (Brazil)
                ("ru-RU", "Нет экземпляров блока LookAt, сначала определите блок командой LookAtSetBlock.")                    // Russian
            });
        }
    }
}
