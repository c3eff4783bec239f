/*
 * Writes each chosen layer of the active Rhino document to its own file in one user-picked format.
 * RunCommand asks in turn for a format from FORMATS, a target folder, the layers and a base file
 * name, and it cancels if any prompt is dismissed. For each chosen layer it temporarily unlocks
 * and shows the layer, selects that layer's objects and sends a scripted _-Export macro through
 * Macro.Run, so the export acts on the current selection. Each file name is built from the base
 * name, the layer path passed through Clean, and the format's extension. The localizer L supplies
 * every prompt and message.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.UI;

using galvaVex.UI;
using galvaVex.Utilities;

using ZensaVan.Localization;

namespace galvaVex.LayerCommands {
    ///<summary>
    /// Exports each layer of the current document to a separate file.
    ///</summary>
    [CommandStyle(Style.ScriptRunner)]
    public class ExportEachLayerCommand : Command {
        /// <summary>
        /// One export choice: the list-box title, the file extension, and, for .3dm entries only,
        /// the Rhino file version passed to _-Export. Version is null for every other format, and
        /// that null selects the macro form without a _Version option.
        /// </summary>
        private struct Format {
            public readonly string Title;
            public readonly string Extension;
            public readonly string Version;

            public Format(string s_title, string s_extension, string s_version) {
                Title = s_title;
                Extension = s_extension;
                Version = s_version;
            }
        }
    
        /// <summary>
        /// File formats offered for export.
        /// </summary>
        private static readonly Format[] FORMATS = {
            new Format("Rhino 8 3D Models(*.3dm)", "3dm", "8"),
            new Format("Rhino 7 3D Models(*.3dm)", "3dm", "7"),
            new Format("Rhino 6 3D Models(*.3dm)", "3dm", "6"),
            new Format("Rhino 5 3D Models(*.3dm)", "3dm", "5"),
            new Format("3MF(*.3mf)", "3mf", null),
            new Format("3D Studio(*.3ds)", "3ds", null),
            new Format("ACIS(*.sat)", "sat", null),
            new Format("Adobe Illustrator(*.ai)", "ai", null),
            new Format("AutoCAD Drawing(*.dwg)", "dwg", null),
            new Format("AutoCAD Drawing Exchange(*.dxf)", "dxf", null),
            new Format("IFC 2x3 Building Model(*.ifc)", "ifc", null),
            new Format("OBJ(*.obj)", "obj", null),
            new Format("Parasolid(*.x_t)", "x_t", null),
            new Format("PDF(*.pdf)", "pdf", null),
            new Format("SketchUp(*.skp)", "skp", null),
            new Format("STEP (*.stp)", "stp", null),
            new Format("STL(Stereolithography)(*.stl)", "stl", null),
            new Format("VDA(*.vda)", "vda", null),
            new Format("VRML(*.wrl)", "wrl", null),
            new Format("X3D(*.x3dv)", "x3dv", null),
        };

        /// <summary>
        /// Filename becomes invalid if it contains banned characters on Windows.
        /// </summary>
        private static readonly char[] BANNED = {
            '|',
            '/',
            '\\',
            '?',
            '*',
            '>',
            '<',
            ':',
            '"',
        };

        /// <summary>
        /// Turns a layer full path into a file-name fragment: each "::" separator becomes "_", then
        /// every BANNED character is deleted. The order matters because ':' is itself banned; with
        /// the steps swapped, "Walls::Ext" would become "WallsExt" instead of "Walls_Ext". A lone
        /// colon is simply removed, so "A:B" gives "AB".
        /// </summary>
        private static string Clean(String s_path) {
            string s_clean = s_path.Replace("::", "_");
            foreach(char c_char in BANNED) {
                s_clean = s_clean.Replace(c_char.ToString(), "");
            }
            return s_clean;
        }

        /// <summary>
        /// Holds the strings registered below; each L.STR call in RunCommand looks one up by the
        /// key given as its first argument.
        /// </summary>
        private readonly Localizer L = Localizer.Create();
        private void RegisterLocalization() {
            L.RegSTR("Pick format", [new("en-US", "Select file format to export"), new("ko-KR", "내보낼 파일 형식을 고르세요"), new("ja-JP", "書き出すファイル形式を選択"), new("zh-CN", "选择要导出的文件格式"), new("zh-TW", "選取要匯出的檔案格式"), new("fr-FR", "Sélectionnez le format de fichier à exporter"), new("de-DE", "Zu exportierendes Dateiformat wählen"), new("it-IT", "Selezionare il formato di file da esportare"), new("es-ES", "Seleccione el formato de archivo a exportar"), new("cs-CZ", "Vyberte formát souboru k exportu"), new("pl-PL", "Wybierz format pliku do eksportu"), new("pt-PT", "Selecione o formato de ficheiro a exportar"), new("pt-BR", "Selecione o formato de ficheiro a exportar"), new("ru-RU", "Выберите формат файла для экспорта")]);
            L.RegSTR("Export each layer", [new("en-US", "Export each layer"), new("ko-KR", "레이어별 내보내기"), new("ja-JP", "レイヤごとに書き出し"), new("zh-CN", "按图层导出"), new("zh-TW", "依圖層匯出"), new("fr-FR", "Exporter chaque calque"), new("de-DE", "Jede Ebene exportieren"), new("it-IT", "Esporta ogni livello"), new("es-ES", "Exportar cada capa"), new("cs-CZ", "Exportovat každou hladinu"), new("pl-PL", "Eksportuj każdą warstwę"), new("pt-PT", "Exportar cada camada"), new("pt-BR", "Exportar cada camada"), new("ru-RU", "Экспорт каждого слоя")]);
            L.RegSTR("Pick folder", [new("en-US", "Folder to write the files into"), new("ko-KR", "파일을 저장할 폴더"), new("ja-JP", "ファイルの保存先フォルダ"), new("zh-CN", "保存文件的文件夹"), new("zh-TW", "儲存檔案的資料夾"), new("fr-FR", "Dossier où écrire les fichiers"), new("de-DE", "Ordner zum Speichern der Dateien"), new("it-IT", "Cartella in cui scrivere i file"), new("es-ES", "Carpeta donde guardar los archivos"), new("cs-CZ", "Složka pro uložení souborů"), new("pl-PL", "Folder zapisu plików"), new("pt-PT", "Pasta onde guardar os ficheiros"), new("pt-BR", "Pasta onde guardar os ficheiros"), new("ru-RU", "Папка для сохранения файлов")]);
            L.RegSTR("File Name", [new("en-US", "File Name"), new("ko-KR", "파일 이름"), new("ja-JP", "ファイル名"), new("zh-CN", "文件名"), new("zh-TW", "檔案名稱"), new("fr-FR", "Nom de fichier"), new("de-DE", "Dateiname"), new("it-IT", "Nome file"), new("es-ES", "Nombre de archivo"), new("cs-CZ", "Název souboru"), new("pl-PL", "Nazwa pliku"), new("pt-PT", "Nome do ficheiro"), new("pt-BR", "Nome do ficheiro"), new("ru-RU", "Имя файла")]);
            // This key takes two format arguments: the number of files written and the folder
            // path.
            L.RegSTR("{0} written to {1}", [new("en-US", "{0} file(s) successfully written to {1}"), new("ko-KR", "{0} 개의 파일이 다음 폴더에 저장되었습니다. {1}"), new("ja-JP", "{0} 個のファイルを {1} に保存しました"), new("zh-CN", "已将 {0} 个文件写入 {1}"), new("zh-TW", "已將 {0} 個檔案寫入 {1}"), new("fr-FR", "{0} fichier(s) écrit(s) dans {1}"), new("de-DE", "{0} Datei(en) erfolgreich nach {1} geschrieben"), new("it-IT", "{0} file scritti correttamente in {1}"), new("es-ES", "{0} archivo(s) escrito(s) correctamente en {1}"), new("cs-CZ", "Soubory ({0}) úspěšně zapsány do {1}"), new("pl-PL", "Pomyślnie zapisano plików: {0} w {1}"), new("pt-PT", "{0} ficheiro(s) escrito(s) com sucesso em {1}"), new("pt-BR", "{0} ficheiro(s) escrito(s) com sucesso em {1}"), new("ru-RU", "Файлов записано: {0}, папка: {1}")]);
            L.RegSTR("Nothing written", [new("en-US", "File was not saved. Please check if there are any objects on the selected layer."), new("ko-KR", "파일이 저장되지 않았습니다. 선택한 레이어에 개체가 있는지 확인하세요."), new("ja-JP", "ファイルは保存されませんでした。選択したレイヤにオブジェクトがあるか確認してください。"), new("zh-CN", "文件未保存。请检查所选图层上是否有物件。"), new("zh-TW", "檔案未儲存。請檢查所選圖層上是否有物件。"), new("fr-FR", "Le fichier n'a pas été enregistré. Vérifiez qu'il y a des objets sur le calque sélectionné."), new("de-DE", "Datei wurde nicht gespeichert. Bitte prüfen, ob sich Objekte auf der gewählten Ebene befinden."), new("it-IT", "Il file non è stato salvato. Verificare che ci siano oggetti sul livello selezionato."), new("es-ES", "No se guardó el archivo. Compruebe si hay objetos en la capa seleccionada."), new("cs-CZ", "Soubor nebyl uložen. Zkontrolujte, zda jsou na vybrané hladině nějaké objekty."), new("pl-PL", "Plik nie został zapisany. Sprawdź, czy na wybranej warstwie są jakieś obiekty."), new("pt-PT", "O ficheiro não foi guardado. Verifique se existem objetos na camada selecionada."), new("pt-BR", "O ficheiro não foi guardado. Verifique se existem objetos na camada selecionada."), new("ru-RU", "Файл не сохранён. Проверьте, есть ли объекты на выбранном слое.")]);
        }
    
        /// <summary>
        /// Records itself in Instance and registers the localized strings, so they exist before
        /// RunCommand uses them.
        /// </summary>
        public ExportEachLayerCommand() {
            Instance = this;
            RegisterLocalization();
        }
    
        /// <summary>
        /// Assigned in the constructor, so it refers to the most recently constructed command
        /// object.
        /// </summary>
        public static ExportEachLayerCommand Instance { get; private set; }
    
        public override string EnglishName => "ExportEachLayer";
    
        protected override Result RunCommand(RhinoDoc doc, RunMode mode) {
            // Stops before any prompt when license validation fails or is declined.
            if (!LicenseValidator.ValidateOrPromptUser()) return Result.Cancel;

            // Titles keep FORMATS order, so a title's position in l_titles is also its FORMATS
            // index; the first entry, Rhino 8 .3dm, is the list's default.
            List<string> l_titles = new List<string>(FORMATS.Length);
            foreach(Format f in FORMATS) {
                l_titles.Add(f.Title);
            }
            object oPicked = Dialogs.ShowListBox(L.STR("Export each layer"), L.STR("Pick format"), l_titles, l_titles[0]);
            if (oPicked == null) return Result.Cancel;

            // Maps the picked title back to its index. IndexOf returns the first match, so titles
            // must stay unique for the index to point at the right format.
            int iFormat = l_titles.IndexOf(oPicked.ToString());
            if (iFormat < 0) return Result.Cancel;

            // A null or empty folder means the picker was dismissed.
            string sFolder = FolderPicker.Ask(L.STR("Pick folder"), null);
            if (string.IsNullOrEmpty(sFolder)) return Result.Cancel;

            // This list takes every non-deleted layer, hidden ones included; visibility is only
            // used below to choose the pre-marked entries.
            List<Layer> l_visibleLayers = new();
            foreach(Layer layer in doc.Layers) {
                if(layer == null || layer.IsDeleted) continue;
                l_visibleLayers.Add(layer);
            }
            // Orders layers by full path, ignoring case, e.g. "Roof", "walls", "Walls::Ext".
            l_visibleLayers.Sort((Layer a, Layer b) => string.Compare(a.FullPath, b.FullPath, StringComparison.OrdinalIgnoreCase));
            // Returns Nothing rather than Cancel when the document has no live layers.
            if (l_visibleLayers.Count == 0) return Result.Nothing;

            List<string> l_names = new List<string>(l_visibleLayers.Count);
            List<int> l_visIndices = new List<int>();
            // l_names and the sorted layers share positions, so each index in l_visIndices names a
            // currently visible entry; with layers "A" (hidden) and "B" (visible), l_visIndices is
            // [1].
            for (int i = 0; i < l_visibleLayers.Count; i++) {
                l_names.Add(l_visibleLayers[i].FullPath);
                if (l_visibleLayers[i].IsVisible) l_visIndices.Add(i);
            }

            SelectLayersDialog dialog = new SelectLayersDialog(l_names, l_visIndices);
            // The dialog returns full layer paths, which the export loop resolves back to layers;
            // a null or empty result cancels the command.
            List<string> l_checked = dialog.Ask(doc);
            if (l_checked == null || l_checked.Count == 0) {
                return Result.Cancel;
            }

            // For an unsaved document doc.Name has no value, GetFileNameWithoutExtension then
            // yields null or empty, and "Untitled" is used instead.
            string defaultName = System.IO.Path.GetFileNameWithoutExtension(doc.Name);
            if (string.IsNullOrEmpty(defaultName)) defaultName = "Untitled";

            if (!Dialogs.ShowEditBox(L.STR("Export each layer"), L.STR("File Name"), defaultName, false, out var sName)) {
                return Result.Cancel;
            }
            if (string.IsNullOrEmpty(sName)) return Result.Cancel;

            // Clearing any prior selection matters because the export macro writes whatever is
            // selected; leftover objects would otherwise end up in every file.
            doc.Objects.UnselectAll();
            // Drawing stays suspended while layers are toggled and selections change, and is
            // re-enabled after the loop.
            doc.Views.RedrawEnabled = false;

            int exported = 0;
            foreach (string sPath in l_checked) {
                // A path that no longer resolves, so FindByFullPath returns -1, is skipped.
                int iIndex = doc.Layers.FindByFullPath(sPath, -1);
                if (iIndex < 0) continue;

                Layer layer = doc.Layers[iIndex];
                if (layer == null) continue;

                // Locked or hidden layers are unlocked and shown so their objects can be selected;
                // the original flags are saved here and put back after the export.
                bool wasLocked = layer.IsLocked;
                bool wasVisible = layer.IsVisible;
                if (wasLocked || !wasVisible) {
                    layer.IsLocked = false;
                    layer.IsVisible = true;
                    doc.Layers.Modify(layer, iIndex, true);
                }

                // A layer with no objects produces no file and does not count toward exported.
                RhinoObject[] aObjs = doc.Objects.FindByLayer(layer);
                if (aObjs != null && aObjs.Length != 0) {
                    foreach(RhinoObject obj in aObjs) {
                        obj.Select(true);
                    }
                    {
                        // Example: base name "Part", layer "Walls::Ext" and the STL entry give
                        // "Part_Walls_Ext.stl" inside sFolder. Double quotes are stripped from the
                        // name because the whole path is quoted inside the macro.
                        string fileName = System.IO.Path.Combine(sFolder, $"{sName.Replace("\"", "")}_{Clean(sPath)}.{FORMATS[iFormat].Extension}");

                        string s_version = FORMATS[iFormat].Version;
                        // Only .3dm entries carry a version, which adds _Version=8 (or 7, 6, 5)
                        // before the quoted path; the two _Enter tokens close the remaining
                        // prompts of the scripted command.
                        Macro.Run(s_version == null ? $"_-Export \"{fileName}\" _Enter _Enter" : $"_-Export _Version={s_version} \"{fileName}\" _Enter _Enter", false);

                        // Deselecting right away keeps this layer's objects out of the next
                        // layer's file. exported counts macros issued, not files checked on disk.
                        doc.Objects.UnselectAll();
                        exported++;
                    }
                }

                // Restores lock and visibility only when they were changed above, after this
                // layer's objects have been deselected.
                if (wasLocked || !wasVisible) {
                    layer.IsLocked = wasLocked;
                    layer.IsVisible = wasVisible;
                    doc.Layers.Modify(layer, iIndex, true);
                }
            }

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();

            if (exported > 0) {
                // The count is formatted with the current culture before it is placed into the
                // localized message.
                RhinoApp.WriteLine(L.STR("{0} written to {1}", exported.ToString(CultureInfo.CurrentCulture), sFolder));
            } else {
                RhinoApp.WriteLine(L.STR("Nothing written"));
            }

            // Success is returned even when nothing was written; the message above is the only
            // signal of that.
            return Result.Success;
        }
    }
}
