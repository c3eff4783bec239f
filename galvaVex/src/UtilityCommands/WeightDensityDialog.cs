using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using galvaVex.UI;

namespace galvaVex.UtilityCommands
{
	/// <summary>
	/// A modal dialog for editing the density library whose values are used to
	/// calculate weight. Double-clicking a row edits it; the library is stored when
	/// the dialog is accepted.
	/// </summary>
	class WeightDensityDialog : GadgetDialog<bool>
	{
		readonly DensityGridPanel _panel;

		public WeightDensityDialog()
		{
			L.RegSTR("Title", new[] {
				  ("en-US", "Density library")
				, ("ko-KR", "밀도 라이브러리")
				, ("ja-JP", "密度ライブラリ")
				, ("zh-CN", "密度库")
				, ("zh-TW", "密度庫")
				, ("fr-FR", "Bibliothèque de densités")
				, ("de-DE", "Dichtebibliothek")
				, ("it-IT", "Libreria densità")
				, ("es-ES", "Biblioteca de densidades")
				, ("cs-CZ", "Knihovna hustot")
				, ("pl-PL", "Biblioteka gęstości")
				, ("pt-PT", "Biblioteca de densidades")
				, ("pt-BR", "Biblioteca de densidades")
				, ("ru-RU", "Библиотека плотностей")
			});

			L.RegSTR("Note", new[] {
				  ("en-US", "**Density value will be used to calculate weight.")
				, ("ko-KR", "**밀도는 무게 계산에 사용됩니다.")
				, ("ja-JP", "**密度の値は重量の計算に使用されます。")
				, ("zh-CN", "**密度值将用于计算重量。")
				, ("zh-TW", "**密度值將用於計算重量。")
				, ("fr-FR", "**La valeur de densité sera utilisée pour calculer le poids.")
				, ("de-DE", "**Der Dichtewert wird zur Gewichtsberechnung verwendet.")
				, ("it-IT", "**Il valore di densità verrà usato per calcolare il peso.")
				, ("es-ES", "**El valor de densidad se usará para calcular el peso.")
				, ("cs-CZ", "**Hodnota hustoty se použije k výpočtu hmotnosti.")
				, ("pl-PL", "**Wartość gęstości zostanie użyta do obliczenia masy.")
				, ("pt-PT", "**O valor da densidade será usado para calcular o peso.")
				, ("pt-BR", "**O valor da densidade será usado para calcular o peso.")
				, ("ru-RU", "**Значение плотности будет использовано для расчёта массы.")
			});

			L.RegSTR("Save Close", new[] {
				  ("en-US", "Save Close")
				, ("ko-KR", "저장 닫기")
				, ("ja-JP", "保存して閉じる")
				, ("zh-CN", "保存并关闭")
				, ("zh-TW", "儲存並關閉")
				, ("fr-FR", "Enregistrer et fermer")
				, ("de-DE", "Speichern und schließen")
				, ("it-IT", "Salva e chiudi")
				, ("es-ES", "Guardar y cerrar")
				, ("cs-CZ", "Uložit a zavřít")
				, ("pl-PL", "Zapisz i zamknij")
				, ("pt-PT", "Salvar e fechar")
				, ("pt-BR", "Salvar e fechar")
				, ("ru-RU", "Сохранить и закрыть")
			});

			Title = L.STR("Title");
			Resizable = true;	// resizable — the grid is most of the window and scrolls

			_panel = new DensityGridPanel(L.STR("Note"));
			// Unlike the palette form, a double-click here edits the row rather than assigning it.
			_panel.Activated += _panel.OnEdit;					// double-click edits that row, the dialog stays open

			// Build must come after the panel is created and its handler attached, since it places
			// the panel in the dialog body.
			Build(_panel);
		}

		/// <summary>
		/// The OK button reads "Save Close", since accepting is the only path that stores the
		/// library.
		/// </summary>
		protected override string OkText { get { return L.STR("Save Close"); } }

		protected override bool BodyGrows { get { return true; } }	// the grid is the whole dialog

		/// <summary>
		/// Accepting stores the library and always allows the dialog to close; a cancelled dialog
		/// stores nothing.
		/// </summary>
		protected override bool Accepted()
		{
			_panel.Store();

			return true;
		}
	}
}
