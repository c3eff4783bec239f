/*
 * Provides the BalanceSim command: it returns Cancel unless RCL.CheckGalvaVexAndLog passes, and
 * otherwise opens the balance simulation form for the document.
 */
using Rhino;
using Rhino.Commands;
using ZensaVan.RhinoCommonLib;

namespace galvaVex.Physics.Commands
{
    public class BalanceSimCommand : Command
    {
        public BalanceSimCommand()
        {
            // Only the first constructed command is kept as Instance.
            if (Instance is null) Instance = this;
        }

        public static BalanceSimCommand Instance { get; private set; }

        public override string EnglishName => "BalanceSim";

        protected override Result RunCommand(RhinoDoc p_doc, RunMode e_mode)
        {
            if (!RCL.CheckGalvaVexAndLog()) return Result.Cancel;
            UI.BalanceSimulationForm.ShowForm(p_doc);
            return Result.Success;
        }
    }
}
