using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using ZensaVan;
using ZensaVan.Localization;
using ZensaVan.Utilities;
using galvaVex.Utilities;

namespace galvaVex.CurveCommands
{
    /// <summary>
    /// Unrolls curve to a straight line.
    /// Unrolled line starts at curve's starting point and the direction is tangentialy same.
    /// Skips too small curves.
    /// </summary>
    public class UnrollCrvCommand : Command
    {
        readonly Localizer L = Localizer.Create();
        #region Constructor
        public UnrollCrvCommand()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            Instance = this;
            RegisterLocalization();
        }

        #region Register - Language Switching
        /// <summary>
        /// Registers all localized strings used by this command.
        /// Call once in the constructor, before any L.STR() call.
        /// </summary>
        private void RegisterLocalization()
        {
            L.RegSTR("Select curves",   new (string, string)[]
            {
                ("en-US", "Select curves to unroll."),
                ("ko-KR", "직선으로 펼칠 커브를 선택하세요."),
                ("ja-JP", "展開するカーブを選択。"),
                ("zh-CN", "选择要展开的曲线。"),
                ("zh-TW", "選取要展開的曲線。"),
                ("fr-FR", "Sélectionnez les courbes à dérouler."),
                ("de-DE", "Abzurollende Kurven wählen."),
                ("it-IT", "Selezionare le curve da srotolare."),
                ("es-ES", "Seleccione las curvas a desenrollar."),
                ("cs-CZ", "Vyberte křivky k rozvinutí."),
                ("pl-PL", "Wybierz krzywe do rozwinięcia."),
                ("pt-PT", "Selecione as curvas a desenrolar."),
                ("pt-BR", "Selecione as curvas a desenrolar."),
                ("ru-RU", "Выберите кривые для развёртки."),
            });
        }
        #endregion

        /// <summary>The only instance of this command.</summary>
        public static UnrollCrvCommand Instance
        {
            get; private set;
        }
        #endregion


        public override string EnglishName =>"UnrollCrv";


        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Require a valid license
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;


            // Select curves.
            GetObject v_go = new GetObject();
            v_go.SetCommandPrompt(L.STR("Select curves"));
            v_go.GeometryFilter =  ObjectType.Curve;
            v_go.GetMultiple(1, 0);
            if (v_go.CommandResult() != Result.Success)
                return v_go.CommandResult();


            // Redraw stays off while lines are added and is turned back on before the single
            // redraw at the end.
            doc.Views.RedrawEnabled = false;
            foreach( ObjRef ro in v_go.Objects() )
            {
                Curve crv = ro.Curve();

                if( crv is null) continue;

                // Unrolled vector.
                Vector3d vec_unrolled = crv.TangentAt(crv.Domain.T0);
                // Unitize returns false for a zero tangent, and such a curve has no start
                // direction, so it is skipped.
                if( !vec_unrolled.Unitize()) continue;

                // Determine the length of the line.
                double d = crv.GetLength();
                // Curves at or below this length are skipped, so no zero-length or
                // near-zero-length line is added.
                if( d <= RhinoMath.ZeroTolerance) continue;

                // Draw the line.
                Point3d pt_crv = crv.PointAtStart;
                // Start + unit tangent × length gives a line exactly as long as the curve. For
                // example, a length of 10 along (0,1,0) from (2,0,0) ends at (2,10,0).
                Guid g = doc.Objects.AddLine(pt_crv, pt_crv + vec_unrolled*d);
                if( g != Guid.Empty)
                {
                    // Only lines that were added are selected, so the command ends with the new
                    // lines selected.
                    doc.Objects.Select(g, true);
                }
            }
            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
