/*
 * Prompts for the model absolute tolerance, starting from the current value, and writes the
 * entered value into the document only when the prompt succeeds.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using galvaVex.Utilities;
using ZensaVan.Localization;

namespace galvaVex.UtilityCommands
{

	/// <summary>
	/// SetAbsoluteToleranceCommand - SetAbsoluteToleranceCommand.cs
	/// </summary>
	public class SetAbsoluteToleranceCommand : Command
	{
		readonly Localizer L=Localizer.Create();

		void RegisterLocalization()
		{
			L.RegSTR("Absolute tolerance", new[]{("en-US","Absolute tolerance"),("ko-KR","절대 공차"),("ja-JP","絶対公差"),("zh-CN","绝对公差"),("zh-TW","絕對公差"),("fr-FR","Tolérance absolue"),("de-DE","Absolute Toleranz"),("it-IT","Tolleranza assoluta"),("es-ES","Tolerancia absoluta"),("cs-CZ","Absolutní tolerance"),("pl-PL","Tolerancja bezwzględna"),("pt-PT","Tolerância absoluta"),("pt-BR","Tolerância absoluta"),("ru-RU","Абсолютный допуск")});
		}

		public SetAbsoluteToleranceCommand()
		{
			Instance = this;
			RegisterLocalization();
		}

		///<summary>The only instance of this command.</summary>
		public static SetAbsoluteToleranceCommand Instance
		{
			get;
			private set;
		}

		public override string EnglishName
		{
			get { return "SetAbsoluteTolerance"; }
		}

		/// <summary>
		/// This is the lower bound passed to the prompt, so zero and negative values are refused
		/// there. The check after the prompt is a second guard.
		/// </summary>
		const double MINIMUM = 1e-9;

		protected override Result RunCommand(RhinoDoc doc, RunMode mode)
		{
			if (!LicenseValidator.ValidateOrPromptUser())
				return Result.Cancel;
			var n_tolerance = doc.ModelAbsoluteTolerance;
			var get_rc = RhinoGet.GetNumber(L.STR("Absolute tolerance"), true, ref n_tolerance, MINIMUM, double.MaxValue);
			// Any other result, such as a cancel, is returned as is and leaves the tolerance
			// unchanged.
			if (get_rc != Result.Success)
				return get_rc;
			if (n_tolerance <= 0)
				return Result.Cancel;
			doc.ModelAbsoluteTolerance = n_tolerance;
			return Result.Success;
		}
	}
}
