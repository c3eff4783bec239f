using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;

namespace galvaVex.UtilityCommands
{
	/// <summary>
	/// Opens the density library dialog used for weight calculation.
	/// </summary>
	public class WeightDensityCommand : Command
	{
		public WeightDensityCommand()
		{
			// The constructor records the instance so other code can reach this command through
			// Instance.
			Instance = this;
		}

		///<summary>The single instance of this command.</summary>
		public static WeightDensityCommand Instance { get; private set; }

		public override string EnglishName
		{
			get { return "WeightDensity"; }
		}

		protected override Result RunCommand(RhinoDoc doc, RunMode mode)
		{
			// Without a valid licence the command fails before any dialog opens.
			if (!LicenseValidator.ValidateOrPromptUser()) { return Result.Failure; }

			// Ask returns false when the dialog is cancelled, which is reported as a command
			// failure.
			return new WeightDensityDialog().Ask(doc) ? Result.Success : Result.Failure;
		}
	}
}
