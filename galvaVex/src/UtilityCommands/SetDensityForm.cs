/*
 * Shows a modeless density palette as a single shared window, and applies the chosen library row
 * to Rhino objects. ShowSingle creates the window or raises the one already open. The static _open
 * field tracks that window until OnClosed clears it. The Assign button and a double-click on a
 * grid row both lead to OnAssign. OnAssign reads the chosen row from the panel, collects target
 * objects through Selected, and calls DensityLibrary.Assign inside one undo record. On close the
 * panel's Store runs before the shared reference is released.
 */
using galvaVex.UI;
using galvaVex.Utilities;
using Eto.Drawing;
using Eto.Forms;
using ZensaVan.Localization;
using System;
using System.Collections.Generic;

namespace galvaVex.UtilityCommands
{
	/// <summary>
	/// A modeless dialog for viewing the density library data and assigning a density
	/// to the selected objects. It does not close on assignment, so it acts as a small
	/// material palette that stays open while assigning. Because it is modeless there
	/// is no dialog result; the assignment happens immediately.
	/// </summary>
	class SetDensityForm : Form
	{
		#region LOCALIZER
		/// <summary>
		/// Created per form instance in the constructor, so every STR lookup below depends on the
		/// keys registered there.
		/// </summary>
		readonly Localizer L;
		#endregion
		/// <summary>
		/// The open palette, or null; ShowSingle sets it after showing and OnClosed clears it, so
		/// at most one palette exists through ShowSingle.
		/// </summary>
		private static SetDensityForm _open;
		/// <summary>
		/// The grid of library rows; OnAssign reads its chosen row and OnClosed calls its Store.
		/// </summary>
		private readonly DensityGridPanel _panel;

		/// <summary>
		/// Show the form as a single shared instance: if one is already open it is raised
		/// instead of opening a second, so repeated picks of the command do not pile up
		/// windows.
		/// </summary>
		public static void ShowSingle()
		{
			if (_open != null) { _open.BringToFront(); return; }
			// Owning the window by Rhino's main window keeps the palette tied to it while it stays
			// modeless.
			var f = new SetDensityForm { Owner = Rhino.UI.RhinoEtoApp.MainWindow };
			f.Show();
			// Set only after Show, so a second ShowSingle call made afterwards finds it and just
			// brings it forward.
			_open = f;
		}

		private SetDensityForm()
		{
			L = Localizer.Create();
			// Each RegSTR binds a key to its text per culture; later STR calls must use the
			// identical key string, or the lookup will not match these entries.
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
			L.RegSTR("Assign", new[] {
				("en-US", "Assign")
				, ("ko-KR", "지정")
				, ("ja-JP", "割り当て")
				, ("zh-CN", "指定")
				, ("zh-TW", "指定")
				, ("fr-FR", "Affecter")
				, ("de-DE", "Zuweisen")
				, ("it-IT", "Assegna")
				, ("es-ES", "Asignar")
				, ("cs-CZ", "Přiřadit")
				, ("pl-PL", "Przypisz")
				, ("pt-PT", "Atribuir")
				, ("pt-BR", "Atribuir")
				, ("ru-RU", "Назначить")
				});
			L.RegSTR("Close", new[] {
				("en-US", "Close")
				, ("ko-KR", "닫기")
				, ("ja-JP", "閉じる")
				, ("zh-CN", "关闭")
				, ("zh-TW", "關閉")
				, ("fr-FR", "Fermer")
				, ("de-DE", "Schließen")
				, ("it-IT", "Chiudi")
				, ("es-ES", "Cerrar")
				, ("cs-CZ", "Zavřít")
				, ("pl-PL", "Zamknij")
				, ("pt-PT", "Fechar")
				, ("pt-BR", "Fechar")
				, ("ru-RU", "Закрыть")
				});
			L.RegSTR("How to", new[] {
				("en-US", "*Select objects to assign a density, and click the Assign\nbutton or double-click on the density name.")
				, ("ko-KR", "*밀도를 지정할 개체를 선택하고 지정 버튼을\n누르거나 밀도 이름을 더블클릭하세요.")
				, ("ja-JP", "*密度を割り当てるオブジェクトを選択し、割り当てボタンを\nクリックするか、密度名をダブルクリックしてください。")
				, ("zh-CN", "*选择要指定密度的物件，然后单击“指定”按钮\n或双击密度名称。")
				, ("zh-TW", "*選擇要指定密度的物件，然後按一下「指定」按鈕\n或按兩下密度名稱。")
				, ("fr-FR", "*Sélectionnez les objets auxquels affecter une densité, puis cliquez sur le bouton Affecter\nou double-cliquez sur le nom de la densité.")
				, ("de-DE", "*Objekte für die Dichtezuweisung wählen und auf die Schaltfläche Zuweisen\nklicken oder den Dichtenamen doppelklicken.")
				, ("it-IT", "*Seleziona gli oggetti a cui assegnare una densità e fai clic sul pulsante Assegna\no fai doppio clic sul nome della densità.")
				, ("es-ES", "*Seleccione los objetos a los que asignar una densidad y haga clic en el botón Asignar\no haga doble clic en el nombre de la densidad.")
				, ("cs-CZ", "*Vyberte objekty pro přiřazení hustoty a klikněte na tlačítko Přiřadit\nnebo dvakrát klikněte na název hustoty.")
				, ("pl-PL", "*Wybierz obiekty do przypisania gęstości i kliknij przycisk Przypisz\nlub kliknij dwukrotnie nazwę gęstości.")
				, ("pt-PT", "*Selecione os objetos a que atribuir uma densidade e clique no botão Atribuir\nou faça duplo clique no nome da densidade.")
				, ("pt-BR", "*Selecione os objetos a que atribuir uma densidade e clique no botão Atribuir\nou faça duplo clique no nome da densidade.")
				, ("ru-RU", "*Выберите объекты для назначения плотности и нажмите кнопку «Назначить»\nили дважды щёлкните имя плотности.")
				});
			// Used as the command-line prompt in Selected when nothing is preselected.
			L.RegSTR("Select objects", new[] {
				("en-US", "Select objects to assign material.")
				, ("ko-KR", "재질을 지정할 개체를 선택하세요.")
				, ("ja-JP", "マテリアルを割り当てるオブジェクトを選択してください。")
				, ("zh-CN", "请选择要指定材质的物件。")
				, ("zh-TW", "請選擇要指定材質的物件。")
				, ("fr-FR", "Sélectionnez les objets auxquels affecter le matériau.")
				, ("de-DE", "Objekte für die Materialzuweisung wählen.")
				, ("it-IT", "Seleziona gli oggetti a cui assegnare il materiale.")
				, ("es-ES", "Seleccione los objetos a los que asignar el material.")
				, ("cs-CZ", "Vyberte objekty pro přiřazení materiálu.")
				, ("pl-PL", "Wybierz obiekty do przypisania materiału.")
				, ("pt-PT", "Selecione os objetos a que atribuir o material.")
				, ("pt-BR", "Selecione os objetos a que atribuir o material.")
				, ("ru-RU", "Выберите объекты для назначения материала.")
			});
			// Reported by OnAssign when no grid row is chosen.
			L.RegSTR("Pick a row", new[] {
				("en-US", "Please select the density to be assigned.")
				, ("ko-KR", "지정할 밀도를 선택하세요.")
				, ("ja-JP", "割り当てる密度を選択してください。")
				, ("zh-CN", "请选择要指定的密度。")
				, ("zh-TW", "請選擇要指定的密度。")
				, ("fr-FR", "Sélectionnez la densité à affecter.")
				, ("de-DE", "Bitte die zuzuweisende Dichte wählen.")
				, ("it-IT", "Seleziona la densità da assegnare.")
				, ("es-ES", "Seleccione la densidad que asignar.")
				, ("cs-CZ", "Vyberte hustotu, která se má přiřadit.")
				, ("pl-PL", "Wybierz gęstość do przypisania.")
				, ("pt-PT", "Selecione a densidade a atribuir.")
				, ("pt-BR", "Selecione a densidade a atribuir.")
				, ("ru-RU", "Выберите плотность для назначения.")
			});
			L.RegSTR("Not assigned", new[] {
				("en-US", "No density was assigned.")
				, ("ko-KR", "밀도를 지정하지 못했습니다.")
				, ("ja-JP", "密度は割り当てられませんでした。")
				, ("zh-CN", "未指定任何密度。")
				, ("zh-TW", "未指定任何密度。")
				, ("fr-FR", "Aucune densité n'a été affectée.")
				, ("de-DE", "Es wurde keine Dichte zugewiesen.")
				, ("it-IT", "Nessuna densità assegnata.")
				, ("es-ES", "No se asignó ninguna densidad.")
				, ("cs-CZ", "Nebyla přiřazena žádná hustota.")
				, ("pl-PL", "Nie przypisano żadnej gęstości.")
				, ("pt-PT", "Nenhuma densidade foi atribuída.")
				, ("pt-BR", "Nenhuma densidade foi atribuída.")
				, ("ru-RU", "Плотность не назначена.")
			});
			// The key itself carries the three placeholders: {0} receives the count returned by
			// Assign, {1} the entry's Name and {2} its Text, so n = 3 yields "Material of 3
			// object(s) set to …" in English.
			L.RegSTR("Assigned {0} {1} {2}", new[] {
				("en-US", "Material of {0} object(s) set to {1}(density={2}).")
				, ("ko-KR", "{0}개 개체의 재질이 {1}(밀도={2})으로 설정되었습니다.")
				, ("ja-JP", "{0} 個のオブジェクトのマテリアルを {1}(密度={2}) に設定しました。")
				, ("zh-CN", "已将 {0} 个物件的材质设置为 {1}(密度={2})。")
				, ("zh-TW", "已將 {0} 個物件的材質設定為 {1}(密度={2})。")
				, ("fr-FR", "Matériau de {0} objet(s) défini sur {1}(densité={2}).")
				, ("de-DE", "Material von {0} Objekt(en) auf {1} gesetzt (Dichte={2}).")
				, ("it-IT", "Materiale di {0} oggetto/i impostato su {1}(densità={2}).")
				, ("es-ES", "Material de {0} objeto(s) establecido en {1}(densidad={2}).")
				, ("cs-CZ", "Materiál {0} objektů nastaven na {1}(hustota={2}).")
				, ("pl-PL", "Materiał {0} obiektów ustawiono na {1}(gęstość={2}).")
				, ("pt-PT", "Material de {0} objeto(s) definido como {1}(densidade={2}).")
				, ("pt-BR", "Material de {0} objeto(s) definido como {1}(densidade={2}).")
				, ("ru-RU", "Материал {0} объектов установлен: {1}(плотность={2}).")
				});

			Title = L.STR("Title");
			Resizable = true;

			// The panel shows the how-to hint, which tells users that both a double-click and the
			// Assign button apply the density.
			_panel = new DensityGridPanel(L.STR("How to"));
			// Both this event and the button share OnAssign, so the two paths behave identically.
			_panel.Activated += OnAssign;	//	a double-click on a row assigns that row

			var assignButton = new Button { Text = L.STR("Assign"), Size = new Size(120, 24) };
			assignButton.Click += OnAssign;

			var closeButton = new Button { Text = L.STR("Close"), Size = new Size(120, 24) };
			// Close raises OnClosed, which stores the panel and releases the shared instance.
			closeButton.Click += (sender, e) => Close();

			var layout = new TableLayout { Padding = new Padding(10), Spacing = new Size(5, 5) };
			// ScaleHeight gives the grid row all extra height when the window is resized, leaving
			// the button row at its natural size.
			layout.Rows.Add(new TableRow(_panel) { ScaleHeight = true });
			// The null cells on either side take the leftover width in an Eto TableRow, which
			// centres the two buttons.
			layout.Rows.Add(new TableRow(
				new TableLayout
				{
					Padding = new Padding(0, 8, 0, 0),
					Spacing = new Size(5, 5),
					Rows = {
						new TableRow(
							null
							, assignButton
							, closeButton
							, null
						)
					}
				}
			));
			Content = layout;
		}

		/// <summary>
		/// Assign the picked library row to the selected objects (or to objects picked
		/// here if none is selected), then report on the command line. The form stays
		/// open so the next selection can be given a material without reopening it.
		/// </summary>
		void OnAssign(object sender, EventArgs e)
		{
			// Null when no grid row is chosen; the user gets a prompt instead of an assignment.
			DensityEntry entry = _panel.Chosen;
			if (entry == null) { Rhino.RhinoApp.WriteLine(L.STR("Pick a row")); return; }

			Rhino.RhinoDoc doc = Rhino.RhinoDoc.ActiveDoc;
			// With no active document there is nothing to assign to, so it returns without a
			// message.
			if (doc == null) { return; }

			List<Rhino.DocObjects.RhinoObject> targets = Selected(doc);
			// Empty when the pick at the command line was cancelled; it returns before any undo
			// record is opened, so an empty undo step is never left behind.
			if (targets.Count == 0) { return; }

			// Wrapping the assignment in one undo record lets a single Undo revert every object
			// changed by this call.
			uint record = doc.BeginUndoRecord("SetDensity");
			int n = DensityLibrary.Assign(doc, targets, entry);
			doc.EndUndoRecord(record);

			// A count of zero means Assign changed nothing, which is reported separately from
			// success.
			if (n > 0) { Rhino.RhinoApp.WriteLine(L.STR("Assigned {0} {1} {2}", n, entry.Name, entry.Text)); }
			else { Rhino.RhinoApp.WriteLine(L.STR("Not assigned")); }
		}

		/// <summary>
		/// The targets of an assignment: the current selection if any; otherwise objects
		/// picked at the command line, so the dialog also works without pre-selection.
		/// </summary>
		List<Rhino.DocObjects.RhinoObject> Selected(Rhino.RhinoDoc doc)
		{
			var list = new List<Rhino.DocObjects.RhinoObject>();
			// The two false arguments exclude lights and grips from the current selection.
			foreach (Rhino.DocObjects.RhinoObject obj in doc.Objects.GetSelectedObjects(false, false)) { list.Add(obj); }
			// A non-empty preselection is used as is, with no prompt.
			if (list.Count > 0) { return list; }

			Rhino.DocObjects.ObjRef[] refs;
			// With acceptNothing false, pressing Enter with no pick does not succeed; any
			// non-success result or null array yields the empty list, which OnAssign treats as
			// nothing to do.
			if (Rhino.Input.RhinoGet.GetMultipleObjects(L.STR("Select objects"), false, Rhino.DocObjects.ObjectType.AnyObject, out refs) != Rhino.Commands.Result.Success || refs == null)
			{
				return list;
			}
			foreach (Rhino.DocObjects.ObjRef r in refs)
			{
				// Objects that no longer resolve give null here and are skipped, so the list holds
				// only live objects.
				Rhino.DocObjects.RhinoObject obj = r.Object();
				if (obj != null) { list.Add(obj); }
			}
			return list;
		}

		#region closing
		protected override void OnClosed(EventArgs e)
		{
			// Runs on every close, whether the Close button or the window frame closed the form,
			// so panel state is stored before teardown.
			_panel.Store();
			// The identity check clears the shared reference only when it still points at this
			// form.
			if (_open == this) { _open = null; }
			base.OnClosed(e);
		}

		/// <summary>
		/// Close the form.
		/// </summary>
		void OnCloseRequested(object sender, EventArgs e)
		{
			Close();
		}
		#endregion
	}
}
