/*
 * Asks for a folder, a set of file formats and two options, then imports every matching file in
 * that folder in name order through a scripted Import command. The chosen formats and options are
 * saved in one section of the ini file, so the next run starts from them. For each file that
 * yields objects, the top-level objects can be grouped with a text dot showing the file name, and
 * can be moved so the files line up end to end along X from the origin. ImportFormatsDialog shows
 * one checkbox per KINDS entry and returns their states in that order, and LoadFormats and
 * SaveFormats rely on the same order.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using galvaVex.Utilities;
using galvaVex.UI;
using ZensaVan.Localization;

namespace galvaVex.UtilityCommands
{

	/// <summary>
	/// ImportFilesInFolderCommand - ImportFilesInFolderCommand.cs
	/// </summary>
	[CommandStyle(Style.ScriptRunner)]
	public class ImportFilesInFolderCommand : Command
	{
		/// <summary>
		/// Holds the prompt strings. The constructor registers them before any L.STR lookup can
		/// happen.
		/// </summary>
		readonly Localizer L=Localizer.Create();

		void RegisterLocalization()
		{
			L.RegSTR("Pick folder", new[]{("en-US","Folder to import files from"),("ko-KR","파일을 들여올 폴더"),("ja-JP","ファイルをインポートするフォルダ"),("zh-CN","导入文件所在的文件夹"),("zh-TW","匯入檔案所在的資料夾"),("fr-FR","Dossier d'où importer les fichiers"),("de-DE","Ordner für den Dateiimport"),("it-IT","Cartella da cui importare i file"),("es-ES","Carpeta desde la que importar archivos"),("cs-CZ","Složka pro import souborů"),("pl-PL","Folder, z którego importować pliki"),("pt-PT","Pasta de onde importar os ficheiros"),("pt-BR","Pasta de onde importar os ficheiros"),("ru-RU","Папка для импорта файлов")});
			L.RegSTR("Pick formats", new[]{("en-US","Select file formats to import"),("ko-KR","들여올 파일 형식을 고르세요"),("ja-JP","インポートするファイル形式を選択"),("zh-CN","选择要导入的文件格式"),("zh-TW","選擇要匯入的檔案格式"),("fr-FR","Sélectionnez les formats de fichier à importer"),("de-DE","Zu importierende Dateiformate wählen"),("it-IT","Seleziona i formati di file da importare"),("es-ES","Seleccione los formatos de archivo que importar"),("cs-CZ","Vyberte formáty souborů k importu"),("pl-PL","Wybierz formaty plików do zaimportowania"),("pt-PT","Selecione os formatos de ficheiro a importar"),("pt-BR","Selecione os formatos de ficheiro a importar"),("ru-RU","Выберите форматы файлов для импорта")});
			L.RegSTR("Options", new[]{("en-US","Align imported files along X-axis"),("ko-KR","가져온 파일 X축 방향 정렬"),("ja-JP","インポートしたファイルをX軸方向に整列"),("zh-CN","沿X轴对齐导入的文件"),("zh-TW","沿X軸對齊匯入的檔案"),("fr-FR","Aligner les fichiers importés le long de l'axe X"),("de-DE","Importierte Dateien entlang der X-Achse ausrichten"),("it-IT","Allinea i file importati lungo l'asse X"),("es-ES","Alinear los archivos importados a lo largo del eje X"),("cs-CZ","Zarovnat importované soubory podél osy X"),("pl-PL","Wyrównaj zaimportowane pliki wzdłuż osi X"),("pt-PT","Alinhar os ficheiros importados ao longo do eixo X"),("pt-BR","Alinhar os ficheiros importados ao longo do eixo X"),("ru-RU","Выровнять импортированные файлы вдоль оси X")});
			L.RegSTR("Nothing imported", new[]{("en-US","No file was imported."),("ko-KR","들여온 파일이 없습니다."),("ja-JP","インポートされたファイルはありません。"),("zh-CN","没有导入任何文件。"),("zh-TW","沒有匯入任何檔案。"),("fr-FR","Aucun fichier n'a été importé."),("de-DE","Es wurde keine Datei importiert."),("it-IT","Nessun file importato."),("es-ES","No se importó ningún archivo."),("cs-CZ","Nebyl importován žádný soubor."),("pl-PL","Nie zaimportowano żadnego pliku."),("pt-PT","Nenhum ficheiro foi importado."),("pt-BR","Nenhum ficheiro foi importado."),("ru-RU","Ни один файл не был импортирован.")});
			L.RegSTR("{0} imported", new[]{("en-US","{0} file(s) imported."),("ko-KR","{0} 개의 파일을 들여왔습니다."),("ja-JP","{0} 個のファイルをインポートしました。"),("zh-CN","已导入 {0} 个文件。"),("zh-TW","已匯入 {0} 個檔案。"),("fr-FR","{0} fichier(s) importé(s)."),("de-DE","{0} Datei(en) importiert."),("it-IT","{0} file importato/i."),("es-ES","{0} archivo(s) importado(s)."),("cs-CZ","Importováno souborů: {0}."),("pl-PL","Zaimportowano plików: {0}."),("pt-PT","{0} ficheiro(s) importado(s)."),("pt-BR","{0} ficheiro(s) importado(s)."),("ru-RU","Импортировано файлов: {0}.")});
		}

		public ImportFilesInFolderCommand()
		{
			Instance = this;
			RegisterLocalization();
		}

		///<summary>The only instance of this command.</summary>
		public static ImportFilesInFolderCommand Instance
		{
			get;
			private set;
		}

		public override string EnglishName
		{
			get { return "ImportFilesInFolder"; }
		}

		/// <summary>
		/// galvaVex.ini — 들여올 파일 형식과 옵션을 다음에도 기억한다.
		/// </summary>
		static string IniPath
		{
			get { return System.IO.Path.Combine(ZensaVan.Utilities.UTL.GalvaVexDirectory(), "galvaVex.ini"); }
		}

		/// <summary>
		/// 고를 수 있는 파일 형식 — 보이는 이름과 그 확장자(별칭 확장자도 함께 묶는다).
		/// </summary>
		static readonly Kind[] KINDS = new Kind[]
		{
			new Kind(@"Rhino(*.3dm)","3dm"),
			new Kind(@"STEP(*.stp)","stp","step"),
			new Kind(@"IGES(*.igs)","igs","iges"),
			new Kind(@"OBJ(*.obj)","obj"),
			new Kind(@"Motion Builder(*.fbx)","fbx"),
			new Kind(@"SketchUp(*.skp)","skp"),
			new Kind(@"STL(Stereolithography)(*.stl)","stl"),
			new Kind(@"3MF(*.3mf)","3mf"),
			new Kind(@"VDA(*.vda)","vda"),
			new Kind(@"VRML(*.wrl)","wrl")
		};

		/// <summary>
		/// The format key stores one True/False flag per KINDS entry, by position. Reordering or
		/// inserting KINDS entries shifts which saved flag applies to which format.
		/// </summary>
		const string SECTION = "importfilesinfolder";
		const string KEY_FORMAT = "format";
		const string KEY_ALIGN = "alignx";
		const string KEY_ADD_DOT = "adddot";

		/// <summary>
		/// 고를 수 있는 형식 하나 — 보이는 이름과 그 확장자(모두 소문자, 여러 개 가능).
		/// </summary>
		struct Kind
		{
			public readonly string Title;
			public readonly string[] Extensions;


			/// <summary>
			/// Aliases share one Kind, so checking STEP imports both .stp and .step files.
			/// </summary>
			public Kind(string s_title, params string[] v_extensions)
			{
				Title = s_title;
				Extensions = v_extensions;
			}
		}

		/// <summary>
		/// 폴더 하나를 고르고, 들여올 파일 형식과 옵션을 받아 폴더 안의 해당 파일을 이름순으로 들여온다.
		/// 옵션에 따라 파일마다 이름 점(TextDot)을 붙여 묶고, X축 방향으로 이어 붙여 정렬한다.
		/// </summary>
		protected override Result RunCommand(RhinoDoc doc, RunMode mode)
		{
			// A failed license check ends the command as Cancel before any prompt is shown.
			if (!LicenseValidator.ValidateOrPromptUser())
				return Result.Cancel;

			// A null or empty folder means the user backed out.
			string s_dir = FolderPicker.Ask(L.STR("Pick folder"), null);
			if (string.IsNullOrEmpty(s_dir))
				return Result.Cancel;

			string s_ini = IniPath;

			// 들여올 형식 — 지난번에 고른 형식을 불러와 창에 보여 주고, 고른 결과를 다시 남긴다
			bool[] v_wanted = LoadFormats(s_ini);

			var v_titles = new System.Collections.Generic.List<string>(KINDS.Length);
			foreach (var kind in KINDS)
				v_titles.Add(kind.Title);

			// A null result means the dialog was cancelled. Otherwise the dialog returns one flag
			// per title, in KINDS order.
			v_wanted = new ImportFormatsDialog(L.STR("Pick formats"), v_titles, v_wanted).Ask(doc);
			if (v_wanted == null)
				return Result.Cancel;
			// The choice is saved before the empty check below, so an all-unchecked choice is also
			// remembered.
			SaveFormats(s_ini, v_wanted);

			// 고른 형식의 확장자를 한 벌로 모은다(대소문자 구별 없음)
			var v_exts = new System.Collections.Generic.HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
			// The loop is bounded by both lengths, so a shorter or longer flag array cannot index
			// past either one.
			for (int n_i = 0; n_i < KINDS.Length && n_i < v_wanted.Length; n_i++)
			{
				if (!v_wanted[n_i])
					continue;
				foreach (string s_ext in KINDS[n_i].Extensions)
					v_exts.Add(s_ext);
			}
			// With no format checked, the command stops as Nothing before the option prompt.
			if (v_exts.Count == 0)
				return Result.Nothing;

			// X축 방향 정렬 옵션
			bool b_align = ZensaVan.Utilities.UTL.GetSetting(s_ini, SECTION, KEY_ALIGN, false);
			// The toggle shows "No" for false and "Yes" for true. It starts from the saved value,
			// which defaults to false.
			var v_align = new OptionToggle(b_align, "No", "Yes");

			// 파일 이름 점 옵션
			bool b_add_dot = ZensaVan.Utilities.UTL.GetSetting(s_ini, SECTION, KEY_ADD_DOT, false);
			var v_add_dot = new OptionToggle(b_add_dot, "No", "Yes");

			// Cancelling here leaves both saved options unchanged.
			if (!AskOptions(v_align, v_add_dot))
				return Result.Cancel;

			b_align = v_align.CurrentValue;
			b_add_dot = v_add_dot.CurrentValue;
			ZensaVan.Utilities.UTL.SaveSetting(s_ini, SECTION, KEY_ALIGN, b_align);
			ZensaVan.Utilities.UTL.SaveSetting(s_ini, SECTION, KEY_ADD_DOT, b_add_dot);

			string[] v_files;
			try
			{
				// Only files directly in the folder are listed, not subfolders. A missing or
				// unreadable folder raises an exception; its message is printed and the command
				// fails.
				v_files = System.IO.Directory.GetFiles(s_dir);
			}
			catch (System.Exception ex)
			{
				RhinoApp.WriteLine(ex.Message);
				return Result.Failure;
			}

			// GetFiles 는 순서를 정하지 않으므로 이름순으로 모은다
			System.Array.Sort(v_files, System.StringComparer.OrdinalIgnoreCase);

			// Redraw stays off while files are imported and moved, and is turned back on once
			// after the loop.
			doc.Objects.UnselectAll();
			doc.Views.RedrawEnabled = false;

			var v_imported = new System.Collections.Generic.List<System.Guid>();

			// 들여오기 기준: 첫 파일은 원점(0,0,0) — X축 방향 정렬일 때만 따라간다
			var at_base = Point3d.Origin;
			// The count goes up for every import that returned objects, even when all of them are
			// later dropped as block-definition geometry.
			int n_count = 0;

			foreach (string s_file in v_files)
			{
				// GetExtension keeps the dot, so "Part.STEP" gives ".STEP". Trimmed to "STEP", it
				// matches "step" because the set ignores case.
				string s_ext = System.IO.Path.GetExtension(s_file);
				if (string.IsNullOrEmpty(s_ext) || !v_exts.Contains(s_ext.TrimStart('.')))
					continue;

				// The path is quoted so spaces in it stay one macro argument. A file whose import
				// returns nothing is skipped and not counted.
				var v_made = Macro.RunAndCollect(doc, "-_Import \"" + s_file + "\" _Enter", false);
				if (v_made.Count == 0)
					continue;
				n_count++;
				var v_ids = new System.Collections.Generic.List<System.Guid>(v_made.Count);
				foreach (var obj in v_made)
				{
					// 블록 정의 안의 개체는 건너뛴다
					if (obj.IsInstanceDefinitionGeometry)
						continue;
					// Only top-level objects are kept for grouping, moving and selecting.
					v_ids.Add(obj.Id);
				}
				if (v_ids.Count == 0)
					continue;

				if (b_add_dot)
				{
					// 파일 이름 점을 경계 상자 아래쪽 가운데에 놓는다
					var bb = BoxOf(doc, v_ids);

					if (bb.IsValid)
					{
						string s_name = System.IO.Path.GetFileNameWithoutExtension(s_file);
						// For example, a box from (0,0,0) to (10,4,2) puts the dot at (5,0,0).
						Point3d pt_name = new Point3d((bb.Min.X + bb.Max.X) / 2, bb.Min.Y, bb.Min.Z);
						System.Guid id_name = doc.Objects.AddTextDot(s_name, pt_name);
						if (id_name != System.Guid.Empty)
							v_ids.Add(id_name);
					}

					// 들여온 것과 점을 한 그룹으로 묶는다
					int n_group = doc.Groups.Add();
					foreach (var id in v_ids)
						doc.Groups.AddToGroup(n_group, id);
				}

				if (b_align)
				{
					// When dots are on, the box is measured after the dot is added, so the dot's
					// point counts toward it.
					var bb = BoxOf(doc, v_ids);
					if (bb.IsValid)
					{
						// 경계 상자의 최소점을 들여오기 기준에 맞춘다
						var xform = Transform.Translation(at_base - bb.Min);
						foreach (var id in v_ids)
							doc.Objects.Transform(id, xform, true);

						// 다음 파일은 이 파일의 오른쪽 끝에서 이어진다
						var bb_moved = BoxOf(doc, v_ids);
						if (bb_moved.IsValid)
							at_base = new Point3d(bb_moved.Max.X, bb_moved.Min.Y, bb_moved.Min.Z);
					}
				}

				v_imported.AddRange(v_ids);
				// The selection is cleared after each file, and all kept ids are selected together
				// after the loop.
				doc.Objects.UnselectAll();
			}

			foreach (var id in v_imported)
				doc.Objects.Select(id, true);

			doc.Views.RedrawEnabled = true;
			doc.Views.Redraw();

			// The count is formatted for the current culture. A run that imports nothing still
			// ends as Success.
			RhinoApp.WriteLine(0 < n_count
				? L.STR("{0} imported", n_count.ToString(System.Globalization.CultureInfo.CurrentCulture))
				: L.STR("Nothing imported"));

			return Result.Success;
		}

		/// <summary>
		/// 정렬·이름 점 두 옵션을 명령행에서 묻는다 — Enter 로 마치면 true, 취소하면 false.
		/// </summary>
		bool AskOptions(OptionToggle m_align, OptionToggle m_add_dot)
		{
			var gp = new GetOption();
			gp.SetCommandPrompt(L.STR("Options"));
			// Accepting nothing lets a bare Enter return GetResult.Nothing, which is the only way
			// to finish with true.
			gp.AcceptNothing(true);

			GetResult m_result;
			do
			{
				// Each toggle click returns Option. The options are re-added on every pass so the
				// prompt shows the toggled values, which the ref parameters keep in the toggles.
				gp.ClearCommandOptions();
				gp.AddOptionToggle("Align", ref m_align);
				gp.AddOptionToggle("AddNameDot", ref m_add_dot);
			} while ((m_result = gp.Get()) == GetResult.Option);

			return m_result == GetResult.Nothing;
		}

		/// <summary>
		/// 개체들의 경계 상자 — 개체마다 경계 상자를 더해 모은다.
		/// </summary>
		static BoundingBox BoxOf(RhinoDoc doc, System.Collections.Generic.List<System.Guid> v_ids)
		{
			// The box starts empty and stays invalid if no id resolves to geometry, so both
			// callers check IsValid.
			var bb = BoundingBox.Empty;
			foreach (var id in v_ids)
			{
				var obj = doc.Objects.FindId(id);
				if (obj == null || obj.Geometry == null)
					continue;
				bb.Union(obj.Geometry.GetBoundingBox(true));
			}
			return bb;
		}


		/// <summary>
		/// 들여올 형식 불러오기 — 설정이 없으면 모두 고른 상태로 둔다.
		/// </summary>
		static bool[] LoadFormats(string s_ini)
		{
			// With nothing saved, every format starts checked.
			var v_result = new bool[KINDS.Length];
			for (int n_i = 0; n_i < v_result.Length; n_i++)
				v_result[n_i] = true;

			// 형식마다 "True"/"False" 를 쉼표로 이어 저장한다
			string s_line = ZensaVan.Utilities.UTL.GetSetting(s_ini, SECTION, KEY_FORMAT, "");
			if (string.IsNullOrEmpty(s_line))
				return v_result;

			// For example, "True,False" with ten kinds gives true, false, and then leaves the
			// other eight true. Any item other than "True" reads as false.
			string[] v_items = s_line.Split(',');
			for (int n_i = 0; n_i < v_result.Length && n_i < v_items.Length; n_i++)
				v_result[n_i] = string.Equals(v_items[n_i].Trim(), "True", System.StringComparison.OrdinalIgnoreCase);

			return v_result;
		}

		/// <summary>
		/// 들여올 형식 저장 — 형식마다 "True"/"False" 를 쉼표로 잇는다.
		/// </summary>
		static void SaveFormats(string s_ini, bool[] v_wanted)
		{
			var sb = new System.Text.StringBuilder();
			for (int n_i = 0; n_i < v_wanted.Length; n_i++)
			{
				if (n_i > 0)
					sb.Append(',');
				// For example, [true,false,true] is saved as "True,False,True".
				sb.Append(v_wanted[n_i] ? "True" : "False");
			}
			ZensaVan.Utilities.UTL.SaveSetting(s_ini, SECTION, KEY_FORMAT, sb.ToString());
		}
	}

	/// <summary>
	/// 들여올 파일 형식 고르기
	/// </summary>
	class ImportFormatsDialog : GadgetDialog<bool[]>
	{
		readonly System.Collections.Generic.List<Eto.Forms.CheckBox> m_boxes = new System.Collections.Generic.List<Eto.Forms.CheckBox>();

		public ImportFormatsDialog(string s_title, System.Collections.Generic.IList<string> v_titles, bool[] v_checked)
		{
			Title = s_title;

			var layout = new Eto.Forms.TableLayout { Spacing = new Eto.Drawing.Size(5, 3) };
			for (int n_i = 0; n_i < v_titles.Count; n_i++)
			{
				// A title without a matching flag starts checked.
				var box = new Eto.Forms.CheckBox { Text = v_titles[n_i], Checked = v_checked != null && n_i < v_checked.Length ? v_checked[n_i] : true };
				m_boxes.Add(box);
				layout.Rows.Add(new Eto.Forms.TableRow(box));
			}

			Build(layout);
		}

		protected override bool[] Accepted()
		{
			var v_result = new bool[m_boxes.Count];
			for (int n_i = 0; n_i < m_boxes.Count; n_i++)
				v_result[n_i] = m_boxes[n_i].Checked ?? false;
			return v_result;
		}
	}
}
