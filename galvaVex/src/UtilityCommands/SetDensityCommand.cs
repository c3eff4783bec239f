/*
 * After a license check, the command hands off to SetDensityForm.ShowSingle and reports Success. A
 * failed check returns Cancel without opening anything.
 */
using Rhino;
using Rhino.Commands;
using galvaVex.Utilities;

namespace galvaVex.UtilityCommands
{

	/// <summary>
	/// SetDensityCommand - SetDensityCommand.cs
	/// </summary>
	public class SetDensityCommand : Command
	{
		public SetDensityCommand()
		{
			Instance = this;
		}

		public static SetDensityCommand Instance
		{
			get;
			private set;
		}

		public override string EnglishName
		{
			get { return "SetDensity"; }
		}

		protected override Result RunCommand(RhinoDoc doc, RunMode mode)
		{
			if (!LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;
			SetDensityForm.ShowSingle();
			return Result.Success;
		}
	}
}
