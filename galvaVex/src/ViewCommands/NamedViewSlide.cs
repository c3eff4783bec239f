/*
 * Steps the active viewport through the document's named views, forward, backward or onto its
 * current one, optionally animated. The three commands differ only in the step they pass to Step:
 * 1, -1 or 0. Step reads the animate, frames and delay options from galvaVex.ini in the galvaVex
 * directory, lets a scripted run edit and save them, then picks the target index with wrap-around
 * and restores it. Each command builds its own localizer and registers the same two strings in its
 * constructor.
 */
using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;
using ZensaVan.Utilities;
using System;

namespace galvaVex.ViewCommands
{
    // Settings shared by SlideForward / SlideBackward / SlideCurrent. The animated restore
    // is the SDK's RestoreAnimatedConstantTime.
    internal static class NamedViewSlide
    {
        private const string SECTION = "slide";
        private const string KEY_ANIMATE = "animate";
        private const string KEY_FRAMES = "frames";
        private const string KEY_DELAY = "delay";

        private const int DEFAULT_FRAMES = 50;
        private const int DEFAULT_DELAY = 30; // about 30 frames per second

        private static string IniPath => System.IO.Path.Combine( UTL.GalvaVexDirectory(), "galvaVex.ini" );

        public static Result Step( RhinoDoc doc, Localizer L, int n_step, RunMode mode )
        {
            // The scripted form asks the options here and remembers them in galvaVex.ini.
            // Plain toolbar clicks only read the remembered values.
            var s_ini = IniPath;
            var b_animate = UTL.GetSetting( s_ini, SECTION, KEY_ANIMATE, true );
            // Stored values are clamped, frames to at least 1 and delay to at least 0, so a
            // hand-edited zero or negative frame count cannot reach the restore call.
            var n_frames = Math.Max( 1, UTL.GetSetting( s_ini, SECTION, KEY_FRAMES, DEFAULT_FRAMES ) );
            var n_delay = Math.Max( 0, UTL.GetSetting( s_ini, SECTION, KEY_DELAY, DEFAULT_DELAY ) );

            if ( mode == RunMode.Scripted )
            {
                // Options are asked before the named-view checks, so a scripted run saves them
                // even when the document has no named view.
                if ( !AskOptions( L, ref b_animate, ref n_frames, ref n_delay ) )
                    return Result.Cancel;
                // Saving happens only when the prompt ended with Enter; a cancel keeps the old
                // stored values.
                UTL.SaveSetting( s_ini, SECTION, KEY_ANIMATE, b_animate );
                UTL.SaveSetting( s_ini, SECTION, KEY_FRAMES, n_frames );
                UTL.SaveSetting( s_ini, SECTION, KEY_DELAY, n_delay );
            }

            var n_count = doc.NamedViews.Count;
            // An empty list is reported on the command line and returns Nothing rather than
            // Failure.
            if ( n_count == 0 )
            {
                RhinoApp.WriteLine( L.STR( "No named view" ) );
                return Result.Nothing;
            }

            var oView = doc.Views.ActiveView;
            if ( null == oView )
                return Result.Failure;
            var oViewport = oView.ActiveViewport;

            // Slide forward from the current named view; with no current view,
            // forward starts at the first view and backward at the last one.
            var n_current = doc.NamedViews.FindByName( oViewport.Name );
            int n_target;
            if ( n_current < 0 )
            {
                // SlideCurrent has nothing to re-apply when the viewport is not on a named view.
                if ( n_step == 0 )
                    return Result.Nothing;
                n_target = n_step > 0 ? 0 : n_count - 1;
            }
            else
            {
                // Adding n_count before the second modulo keeps the result non-negative: with 5
                // views, current 0 and step -1 gives (-1 % 5 + 5) % 5 = 4, the last view, while
                // current 4 and step 1 gives 0.
                n_target = ( ( n_current + n_step ) % n_count + n_count ) % n_count;
            }

            // With animation on, the move is spread over n_frames frames with n_delay milliseconds
            // each; otherwise the view jumps straight to the target, and a false return from
            // either call becomes Failure.
            var b_restored = b_animate
                ? doc.NamedViews.RestoreAnimatedConstantTime( n_target, oViewport, n_frames, n_delay )
                : doc.NamedViews.Restore( n_target, oViewport );
            return b_restored ? Result.Success : Result.Failure;
        }

        // GetOption is reused across loop iterations; the option objects are rebuilt each
        // time so the settings prompt keeps its remembered state.
        private static bool AskOptions( Localizer L, ref bool b_animate, ref int n_frames, ref int n_delay )
        {
            var oGet = new GetOption();
            oGet.SetCommandPrompt( L.STR( "Slide options" ) );
            // AcceptNothing makes a bare Enter return GetResult.Nothing, which is the only
            // accepting outcome.
            oGet.AcceptNothing( true );

            GetResult oResult;
            do
            {
                var oAnimate = new OptionToggle( b_animate, "No", "Yes" );
                // Ranges of 1 to 1000 frames and 0 to 1000 delay match the clamps applied to
                // stored values at their lower ends.
                var oFrames = new OptionInteger( n_frames, 1, 1000 );
                var oDelay = new OptionInteger( n_delay, 0, 1000 );

                oGet.ClearCommandOptions();
                oGet.AddOptionToggle( "Animate", ref oAnimate );
                // Frames and Delay are offered only while Animate is on; clicking the toggle ends
                // Get with Option, the loop reruns and the list is rebuilt to show or hide them.
                if ( b_animate )
                {
                    oGet.AddOptionInteger( "Frames", ref oFrames );
                    oGet.AddOptionInteger( "Delay", ref oDelay );
                }

                oResult = oGet.Get();

                // Values are copied back after every Get; when Frames and Delay were not offered
                // their option objects still hold the old values, so nothing changes.
                b_animate = oAnimate.CurrentValue;
                n_frames = oFrames.CurrentValue;
                n_delay = oDelay.CurrentValue;
            }
            while ( oResult == GetResult.Option );

            // Only Enter counts as accepted; Cancel or any other result makes Step return Cancel
            // without saving.
            return oResult == GetResult.Nothing;
        }

        /// <summary>
        /// Registers the two prompt strings under the shared keys; each command calls it on its own
        /// localizer.
        /// </summary>
        public static void RegisterLocalization( Localizer L )
        {
            L.RegSTR( "No named view",
                ( "en-US", "There is no named view. First of all, save views." ),
                ( "ko-KR", "저장된 뷰가 없습니다. 먼저 뷰를 저장하세요." ),
                ( "ja-JP", "名前付きビューがありません。まずビューを保存してください。" ),
                ( "zh-CN", "没有已命名的视图。请先保存视图。" ),
                ( "zh-TW", "沒有已命名的視圖。請先儲存視圖。" ),
                ( "fr-FR", "Il n'y a aucune vue nommée. Enregistrez d'abord des vues." ),
                ( "de-DE", "Es gibt keine benannte Ansicht. Speichern Sie zuerst Ansichten." ),
                ( "it-IT", "Non ci sono viste con nome. Salva prima delle viste." ),
                ( "es-ES", "No hay vistas con nombre. Guarde primero algunas vistas." ),
                ( "cs-CZ", "Neexistuje žádný pojmenovaný pohled. Nejprve pohledy uložte." ),
                ( "pl-PL", "Brak nazwanych widoków. Najpierw zapisz widoki." ),
                ( "pt-PT", "Não existem vistas com nome. Primeiro, guarde vistas." ),
                ( "pt-BR", "Não existem vistas com nome. Primeiro, guarde vistas." ),
                ( "ru-RU", "Нет именованных видов. Сначала сохраните виды." )
            );

            L.RegSTR( "Slide options",
                ( "en-US", "Slide options. Delay is milliseconds per frame. Press Enter to go" ),
                ( "ko-KR", "슬라이드 옵션. Delay 는 프레임 하나의 ms. 엔터로 넘깁니다" ),
                ( "ja-JP", "スライドオプション。Delay は1フレームあたりのミリ秒です。Enter で進みます" ),
                ( "zh-CN", "幻灯片选项。Delay 为每帧的毫秒数。按 Enter 继续" ),
                ( "zh-TW", "投影片選項。Delay 為每格的毫秒數。按 Enter 繼續" ),
                ( "fr-FR", "Options du diaporama. Delay est en millisecondes par image. Appuyez sur Entrée pour continuer" ),
                ( "de-DE", "Diashow-Optionen. Delay ist in Millisekunden pro Bild. Zum Fortfahren Eingabetaste drücken" ),
                ( "it-IT", "Opzioni presentazione. Delay è in millisecondi per fotogramma. Premi Invio per procedere" ),
                ( "es-ES", "Opciones de presentación. Delay son milisegundos por fotograma. Pulse Intro para continuar" ),
                ( "cs-CZ", "Možnosti prezentace. Delay jsou milisekundy na snímek. Pokračujte klávesou Enter" ),
                ( "pl-PL", "Opcje pokazu slajdów. Delay to milisekundy na klatkę. Naciśnij Enter, aby przejść dalej" ),
                ( "pt-PT", "Opções da apresentação. Delay são milissegundos por fotograma. Prima Enter para continuar" ),
                ( "pt-BR", "Opções da apresentação. Delay são milissegundos por fotograma. Prima Enter para continuar" ),
                ( "ru-RU", "Параметры слайд-шоу. Delay — миллисекунды на кадр. Нажмите Enter для продолжения" )
            );
        }
    }

    /// <summary>
    /// Steps one named view forward, wrapping from the last to the first.
    /// </summary>
    public class SlideForwardCommand : Command
    {
        private readonly Localizer L = Localizer.Create();

        public SlideForwardCommand()
        {
            Instance = this;
            NamedViewSlide.RegisterLocalization( L );
        }

        public static SlideForwardCommand Instance { get; private set; }

        public override string EnglishName => "SlideForward";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // The license check comes before Step, so a refused license neither prompts for
            // options nor moves the view.
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            return NamedViewSlide.Step( doc, L, 1, mode );
        }
    }

    /// <summary>
    /// Steps one named view backward, wrapping from the first to the last.
    /// </summary>
    public class SlideBackwardCommand : Command
    {
        private readonly Localizer L = Localizer.Create();

        public SlideBackwardCommand()
        {
            Instance = this;
            NamedViewSlide.RegisterLocalization( L );
        }

        public static SlideBackwardCommand Instance { get; private set; }

        public override string EnglishName => "SlideBackward";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            return NamedViewSlide.Step( doc, L, -1, mode );
        }
    }

    // Re-applies the active viewport's current named view so a viewport
    // that drifted away can be brought back in line.
    public class SlideCurrentCommand : Command
    {
        private readonly Localizer L = Localizer.Create();

        public SlideCurrentCommand()
        {
            Instance = this;
            NamedViewSlide.RegisterLocalization( L );
        }

        public static SlideCurrentCommand Instance { get; private set; }

        public override string EnglishName => "SlideCurrent";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            // A step of 0 re-selects the current index, and a scripted run still shows the options
            // prompt.
            return NamedViewSlide.Step( doc, L, 0, mode );
        }
    }
}
