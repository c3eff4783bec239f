/*
 * Holds the tool's user-facing text, registered under English keys with translations for fourteen
 * locale codes, plus two folder-name suffix constants. The field initializer creates the shared
 * Localizer L, then the static constructor calls RegisterLocalization, so the table is filled
 * before the first STR call returns. Callers pass a key exactly as it appears in a RegSTR call.
 * The params overload fills {0}, {1} placeholders, and if formatting throws FormatException it
 * returns the unfilled template instead. The constants are compile-time values and never trigger
 * this setup.
 */
using ZensaVan.Localization;

namespace galvaVex.ImagePacker;

/// <summary>
/// Static, so it is never instantiated and its members are reached as GL.STR(...) and
/// GL.EXPORT_FOLDER_SUFFIX. Reading L or calling either STR overload first runs the static
/// constructor. The runtime does that once and guards it against concurrent first use, so the
/// string table is filled a single time per application domain.
/// </summary>
public static class GL
{
    /// <summary>
    /// Shared by both STR overloads and by RegisterLocalization. Static field initializers run
    /// before the static constructor body, so L is already assigned when RegSTR is first called on
    /// it. readonly only stops the reference from being replaced; because the field is public,
    /// other code can still call L's methods directly.
    /// </summary>
    public static readonly Localizer L = Localizer.Create();

    /// <summary>
    /// A const string, so the compiler copies "_Embedded" into every assembly that reads it, and
    /// changing it means rebuilding those callers too. Reading a const does not run the static
    /// constructor, so this value is usable without building the string table.
    /// </summary>
    public const string EXPORT_FOLDER_SUFFIX = "_Embedded";

    /// <summary>
    /// A compile-time constant like EXPORT_FOLDER_SUFFIX, inlined at each use and independent of
    /// the localization setup. The two suffixes differ in case as well as length ("_Embedded"
    /// against "_embedded_files"), so an ordinal comparison against one never matches the other.
    /// </summary>
    public const string RHINO_EXTRACT_FOLDER_SUFFIX = "_embedded_files";

    /// <summary>
    /// Runs at most once, before the first use of L or either STR overload. If RegisterLocalization
    /// throws here, the runtime wraps the error in TypeInitializationException, and every later use
    /// of GL fails the same way. One faulty RegSTR call therefore makes the whole class unusable,
    /// not just one string.
    /// </summary>
    static GL()
    {
        // Registration happens here rather than on each lookup, so the table is built once. It
        // relies on L being non-null, which the field initializer has already ensured at this
        // point.
        RegisterLocalization();
    }

    /// <summary>
    /// Looks up a localized string.
    /// </summary>
    public static string STR(string s_key) => L.STR(s_key);

    /// <summary>
    /// Looks up a localized format string ("{0}", "{1}", ...) and fills it in.
    /// A stale or mistyped entry returns the raw format string rather than throwing.
    /// </summary>
    public static string STR(string s_key, params object[] v_args)
    {
        // Only formatting failures are caught. Any other exception from the lookup, and a
        // FormatException thrown by the fallback call in the catch block, reaches the caller.
        // Example: under composite formatting, a template citing {2} but given two arguments
        // throws FormatException, and the caller gets the template back with its braces still in
        // place.
        try
        {
            // v_args is passed through as the params array, so argument order must match the
            // placeholder indices in the template. For "ImagePacker: exported {0} image(s) to
            // {1}", the count goes first and the folder second: (3, @"D:\Out") with the en-US text
            // gives "ImagePacker: exported 3 image(s) to D:\Out".
            return L.STR(s_key, v_args);
        }
        catch (System.FormatException)
        {
            // Falls back to the plain lookup and returns the same template with its placeholders
            // left in it. The user still sees readable text instead of an exception, but the
            // arguments are dropped.
            return L.STR(s_key);
        }
    }

    /// <summary>
    /// Registers the localized strings in all 14 languages.
    /// The static constructor calls this once.
    /// </summary>
    private static void RegisterLocalization()
    {
        // Keys are the English phrases callers pass to STR. Here every displayed text adds a
        // leading "** " that the key lacks, so callers look up the bare phrase and get the prefix
        // from the stored text. de-DE names the modifier key "Strg", as its keyboards label it,
        // while the other locales keep "Ctrl".
        L.RegSTR(
            "Ctrl + Click: Select or Deselect individually",
            ("en-US", "** Ctrl + Click: Select or Deselect individually"),
            ("ko-KR", "** Ctrl + Click: 개별적으로 선택 또는 선택 해제"),
            ("ja-JP", "** Ctrl + クリック: 個別に選択または選択解除"),
            ("zh-CN", "** Ctrl + 单击: 单独选择或取消选择"),
            ("zh-TW", "** Ctrl + 按一下: 個別選取或取消選取"),
            ("fr-FR", "** Ctrl + clic : sélectionner ou désélectionner individuellement"),
            ("de-DE", "** Strg + Klick: Einzeln auswählen oder abwählen"),
            ("it-IT", "** Ctrl + clic: seleziona o deseleziona singolarmente"),
            ("es-ES", "** Ctrl + clic: seleccionar o deseleccionar individualmente"),
            ("cs-CZ", "** Ctrl + klepnutí: vybrat nebo zrušit výběr jednotlivě"),
            ("pl-PL", "** Ctrl + kliknięcie: zaznacz lub odznacz pojedynczo"),
            ("pt-PT", "** Ctrl + clique: selecionar ou desselecionar individualmente"),
            ("pt-BR", "** Ctrl + clique: selecionar ou desselecionar individualmente"),
            ("ru-RU", "** Ctrl + щелчок: выбрать или отменить выбор по одному"));

        // Follows the same "** " prefix rule as the Ctrl entry. fr-FR, de-DE, it-IT and es-ES
        // rename the key ("Maj", "Umschalt", "Maiusc", "Mayús"); the other locales keep "Shift".
        L.RegSTR(
            "Shift + Click: Select a range",
            ("en-US", "** Shift + Click: Select a range"),
            ("ko-KR", "** Shift + Click: 범위 선택"),
            ("ja-JP", "** Shift + クリック: 範囲を選択"),
            ("zh-CN", "** Shift + 单击: 选择范围"),
            ("zh-TW", "** Shift + 按一下: 選取範圍"),
            ("fr-FR", "** Maj + clic : sélectionner une plage"),
            ("de-DE", "** Umschalt + Klick: Bereich auswählen"),
            ("it-IT", "** Maiusc + clic: seleziona un intervallo"),
            ("es-ES", "** Mayús + clic: seleccionar un intervalo"),
            ("cs-CZ", "** Shift + klepnutí: vybrat rozsah"),
            ("pl-PL", "** Shift + kliknięcie: zaznacz zakres"),
            ("pt-PT", "** Shift + clique: selecionar um intervalo"),
            ("pt-BR", "** Shift + clique: selecionar um intervalo"),
            ("ru-RU", "** Shift + щелчок: выбрать диапазон"));

        // A single-word label with no placeholders, so the one-argument STR overload is enough.
        // de-DE keeps "Name" unchanged, the same as the English key.
        L.RegSTR(
            "Name",
            ("en-US", "Name"),
            ("ko-KR", "이름"),
            ("ja-JP", "名前"),
            ("zh-CN", "名称"),
            ("zh-TW", "名稱"),
            ("fr-FR", "Nom"),
            ("de-DE", "Name"),
            ("it-IT", "Nome"),
            ("es-ES", "Nombre"),
            ("cs-CZ", "Název"),
            ("pl-PL", "Nazwa"),
            ("pt-PT", "Nome"),
            ("pt-BR", "Nome"),
            ("ru-RU", "Имя"));

        // A plain label with no placeholders. The key, the en-US text and the fr-FR text are all
        // the identical word "Extension".
        L.RegSTR(
            "Extension",
            ("en-US", "Extension"),
            ("ko-KR", "확장자"),
            ("ja-JP", "拡張子"),
            ("zh-CN", "扩展名"),
            ("zh-TW", "副檔名"),
            ("fr-FR", "Extension"),
            ("de-DE", "Erweiterung"),
            ("it-IT", "Estensione"),
            ("es-ES", "Extensión"),
            ("cs-CZ", "Přípona"),
            ("pl-PL", "Rozszerzenie"),
            ("pt-PT", "Extensão"),
            ("pt-BR", "Extensão"),
            ("ru-RU", "Расширение"));

        // A plain label with no placeholders. Because the key is the word itself, renaming the key
        // also means changing every caller that passes "Path".
        L.RegSTR(
            "Path",
            ("en-US", "Path"),
            ("ko-KR", "경로"),
            ("ja-JP", "パス"),
            ("zh-CN", "路径"),
            ("zh-TW", "路徑"),
            ("fr-FR", "Chemin"),
            ("de-DE", "Pfad"),
            ("it-IT", "Percorso"),
            ("es-ES", "Ruta"),
            ("cs-CZ", "Cesta"),
            ("pl-PL", "Ścieżka"),
            ("pt-PT", "Caminho"),
            ("pt-BR", "Caminho"),
            ("ru-RU", "Путь"));

        // Every translation keeps the trailing "..." of the key, so the ellipsis belongs to the
        // stored text and callers should not append one themselves.
        L.RegSTR(
            "Select path...",
            ("en-US", "Select path..."),
            ("ko-KR", "경로 선택..."),
            ("ja-JP", "パスを選択..."),
            ("zh-CN", "选择路径..."),
            ("zh-TW", "選取路徑..."),
            ("fr-FR", "Sélectionner le chemin..."),
            ("de-DE", "Pfad wählen..."),
            ("it-IT", "Seleziona percorso..."),
            ("es-ES", "Seleccionar ruta..."),
            ("cs-CZ", "Vybrat cestu..."),
            ("pl-PL", "Wybierz ścieżkę..."),
            ("pt-PT", "Selecionar caminho..."),
            ("pt-BR", "Selecionar caminho..."),
            ("ru-RU", "Выбрать путь..."));

        // A plain label. "Embedded" is a separate entry from the longer messages below that
        // mention embedded images, and each of those must be looked up by its own exact key.
        L.RegSTR(
            "Embedded",
            ("en-US", "Embedded"),
            ("ko-KR", "임베드"),
            ("ja-JP", "埋め込み"),
            ("zh-CN", "已嵌入"),
            ("zh-TW", "已內嵌"),
            ("fr-FR", "Incorporé"),
            ("de-DE", "Eingebettet"),
            ("it-IT", "Incorporato"),
            ("es-ES", "Incrustado"),
            ("cs-CZ", "Vložený"),
            ("pl-PL", "Osadzony"),
            ("pt-PT", "Incorporado"),
            ("pt-BR", "Incorporado"),
            ("ru-RU", "Встроено"));

        // The Yes/No pair is registered as two separate keys. Both are single words with no
        // placeholders. zh-CN and zh-TW share the same character for this entry.
        L.RegSTR(
            "Yes",
            ("en-US", "Yes"),
            ("ko-KR", "예"),
            ("ja-JP", "はい"),
            ("zh-CN", "是"),
            ("zh-TW", "是"),
            ("fr-FR", "Oui"),
            ("de-DE", "Ja"),
            ("it-IT", "Sì"),
            ("es-ES", "Sí"),
            ("cs-CZ", "Ano"),
            ("pl-PL", "Tak"),
            ("pt-PT", "Sim"),
            ("pt-BR", "Sim"),
            ("ru-RU", "Да"));

        // The counterpart of "Yes", looked up on its own key so each word can be shown
        // independently.
        L.RegSTR(
            "No",
            ("en-US", "No"),
            ("ko-KR", "아니오"),
            ("ja-JP", "いいえ"),
            ("zh-CN", "否"),
            ("zh-TW", "否"),
            ("fr-FR", "Non"),
            ("de-DE", "Nein"),
            ("it-IT", "No"),
            ("es-ES", "No"),
            ("cs-CZ", "Ne"),
            ("pl-PL", "Nie"),
            ("pt-PT", "Não"),
            ("pt-BR", "Não"),
            ("ru-RU", "Нет"));

        // A plain label with no placeholders. zh-CN and zh-TW use the same text here as well.
        L.RegSTR(
            "Size",
            ("en-US", "Size"),
            ("ko-KR", "크기"),
            ("ja-JP", "サイズ"),
            ("zh-CN", "大小"),
            ("zh-TW", "大小"),
            ("fr-FR", "Taille"),
            ("de-DE", "Größe"),
            ("it-IT", "Dimensione"),
            ("es-ES", "Tamaño"),
            ("cs-CZ", "Velikost"),
            ("pl-PL", "Rozmiar"),
            ("pt-PT", "Tamanho"),
            ("pt-BR", "Tamanho"),
            ("ru-RU", "Размер"));

        // A label that refers to the 3dm file's location. It takes no placeholder, so the folder
        // path itself is not part of this string and must be shown separately if needed.
        L.RegSTR(
            "Auto-created folder (at 3dm file path)",
            ("en-US", "Auto-created folder (at 3dm file path)"),
            ("ko-KR", "3dm 파일 경로에 자동 생성된 폴더"),
            ("ja-JP", "自動作成フォルダ (3dm ファイルのパス)"),
            ("zh-CN", "自动创建的文件夹 (位于 3dm 文件路径)"),
            ("zh-TW", "自動建立的資料夾 (位於 3dm 檔案路徑)"),
            ("fr-FR", "Dossier créé automatiquement (dans le chemin du fichier 3dm)"),
            ("de-DE", "Automatisch erstellter Ordner (im Pfad der 3dm-Datei)"),
            ("it-IT", "Cartella creata automaticamente (nel percorso del file 3dm)"),
            ("es-ES", "Carpeta creada automáticamente (en la ruta del archivo 3dm)"),
            ("cs-CZ", "Automaticky vytvořená složka (v cestě k souboru 3dm)"),
            ("pl-PL", "Automatycznie utworzony folder (w ścieżce pliku 3dm)"),
            ("pt-PT", "Pasta criada automaticamente (no caminho do ficheiro 3dm)"),
            ("pt-BR", "Pasta criada automaticamente (no caminho do ficheiro 3dm)"),
            ("ru-RU", "Автоматически созданная папка (в пути файла 3dm)"));

        // The alternative to the auto-created-folder label. Plain text with no placeholder.
        L.RegSTR(
            "Select specific folder",
            ("en-US", "Select specific folder"),
            ("ko-KR", "지정 폴더 선택"),
            ("ja-JP", "フォルダを指定"),
            ("zh-CN", "选择指定文件夹"),
            ("zh-TW", "選取指定資料夾"),
            ("fr-FR", "Sélectionner un dossier précis"),
            ("de-DE", "Bestimmten Ordner wählen"),
            ("it-IT", "Seleziona una cartella specifica"),
            ("es-ES", "Seleccionar una carpeta concreta"),
            ("cs-CZ", "Vybrat konkrétní složku"),
            ("pl-PL", "Wybierz konkretny folder"),
            ("pt-PT", "Selecionar uma pasta específica"),
            ("pt-BR", "Selecionar uma pasta específica"),
            ("ru-RU", "Выбрать конкретную папку"));

        // Every translation is padded with two spaces on each side while the key is not. The
        // padding therefore comes from the stored text: trimming the returned string removes it,
        // and the key must be passed without spaces.
        L.RegSTR(
            "Export Images Only",
            ("en-US", "  Export Images Only  "),
            ("ko-KR", "  이미지 내보내기만  "),
            ("ja-JP", "  画像の書き出しのみ  "),
            ("zh-CN", "  仅导出图像  "),
            ("zh-TW", "  僅匯出影像  "),
            ("fr-FR", "  Exporter les images seulement  "),
            ("de-DE", "  Nur Bilder exportieren  "),
            ("it-IT", "  Esporta solo le immagini  "),
            ("es-ES", "  Exportar solo imágenes  "),
            ("cs-CZ", "  Pouze exportovat obrázky  "),
            ("pl-PL", "  Tylko eksportuj obrazy  "),
            ("pt-PT", "  Exportar apenas imagens  "),
            ("pt-BR", "  Exportar apenas imagens  "),
            ("ru-RU", "  Только экспорт изображений  "));

        // Uses the same two-space padding as "Export Images Only". The comma in the key is part of
        // the key text and must be matched exactly.
        L.RegSTR(
            "Export Images, Delete Embedded Images",
            ("en-US", "  Export Images, Delete Embedded Images  "),
            ("ko-KR", "  이미지 내보내고 임베드 이미지 삭제  "),
            ("ja-JP", "  画像を書き出し、埋め込み画像を削除  "),
            ("zh-CN", "  导出图像并删除嵌入图像  "),
            ("zh-TW", "  匯出影像並刪除內嵌影像  "),
            ("fr-FR", "  Exporter les images, supprimer les images incorporées  "),
            ("de-DE", "  Bilder exportieren, eingebettete Bilder löschen  "),
            ("it-IT", "  Esporta le immagini, elimina quelle incorporate  "),
            ("es-ES", "  Exportar imágenes, eliminar las incrustadas  "),
            ("cs-CZ", "  Exportovat obrázky, smazat vložené obrázky  "),
            ("pl-PL", "  Eksportuj obrazy, usuń osadzone obrazy  "),
            ("pt-PT", "  Exportar imagens, eliminar as incorporadas  "),
            ("pt-BR", "  Exportar imagens, eliminar as incorporadas  "),
            ("ru-RU", "  Экспорт изображений, удалить встроенные  "));

        // A plain label with no placeholders, looked up with the one-argument overload.
        L.RegSTR(
            "Close",
            ("en-US", "Close"),
            ("ko-KR", "닫기"),
            ("ja-JP", "閉じる"),
            ("zh-CN", "关闭"),
            ("zh-TW", "關閉"),
            ("fr-FR", "Fermer"),
            ("de-DE", "Schließen"),
            ("it-IT", "Chiudi"),
            ("es-ES", "Cerrar"),
            ("cs-CZ", "Zavřít"),
            ("pl-PL", "Zamknij"),
            ("pt-PT", "Fechar"),
            ("pt-BR", "Fechar"),
            ("ru-RU", "Закрыть"));

        // The key is a shortened form ending in "..." and does not match the displayed text. The
        // text is a multi-line question: three lines in every locale except ko-KR, which has two.
        // Callers must pass the shortened key verbatim, dots included.
        L.RegSTR(
            "Are you sure you want to delete this embedded image? ...",
            ("en-US", "Are you sure you want to" + System.Environment.NewLine + "delete this embedded image?" + System.Environment.NewLine + "This action cannot be undone"),
            ("ko-KR", "포함된 이미지를 삭제하시겠습니까?" + System.Environment.NewLine + "이 작업은 되돌릴 수 없습니다."),
            ("ja-JP", "この埋め込み画像を\n削除しますか?\nこの操作は元に戻せません"),
            ("zh-CN", "确定要\n删除此嵌入图像吗?\n此操作无法撤销"),
            ("zh-TW", "確定要\n刪除此內嵌影像嗎?\n此操作無法復原"),
            ("fr-FR", "Voulez-vous vraiment\nsupprimer cette image intégrée ?\nCette action est irréversible"),
            ("de-DE", "Möchten Sie dieses eingebettete Bild\nwirklich löschen?\nDiese Aktion kann nicht rückgängig gemacht werden"),
            ("it-IT", "Eliminare davvero\nquesta immagine incorporata?\nL'azione non può essere annullata"),
            ("es-ES", "¿Seguro que desea\neliminar esta imagen incrustada?\nEsta acción no se puede deshacer"),
            ("cs-CZ", "Opravdu chcete\nodstranit tento vložený obrázek?\nTuto akci nelze vrátit zpět"),
            ("pl-PL", "Czy na pewno usunąć\nten osadzony obraz?\nTej czynności nie można cofnąć"),
            ("pt-PT", "Tem a certeza de que deseja\neliminar esta imagem incorporada?\nEsta ação não pode ser desfeita"),
            ("pt-BR", "Tem a certeza de que deseja\neliminar esta imagem incorporada?\nEsta ação não pode ser desfeita"),
            ("ru-RU", "Вы действительно хотите\nудалить это встроенное изображение?\nЭто действие нельзя отменить"));

        // A plain label with no placeholder. Its key matches the en-US text exactly.
        L.RegSTR(
            "Back up the 3dm file first",
            ("en-US", "Back up the 3dm file first"),
            ("ko-KR", "3dm 파일을 먼저 백업"),
            ("ja-JP", "先に 3dm ファイルをバックアップ"),
            ("zh-CN", "先备份 3dm 文件"),
            ("zh-TW", "先備份 3dm 檔案"),
            ("fr-FR", "Sauvegarder d'abord le fichier 3dm"),
            ("de-DE", "Zuerst die 3dm-Datei sichern"),
            ("it-IT", "Esegui prima il backup del file 3dm"),
            ("es-ES", "Hacer primero una copia de seguridad del archivo 3dm"),
            ("cs-CZ", "Nejprve zálohovat soubor 3dm"),
            ("pl-PL", "Najpierw utwórz kopię zapasową pliku 3dm"),
            ("pt-PT", "Fazer primeiro uma cópia de segurança do ficheiro 3dm"),
            ("pt-BR", "Fazer primeiro uma cópia de segurança do ficheiro 3dm"),
            ("ru-RU", "Сначала создать резервную копию файла 3dm"));

        // Has one placeholder, {0}, filled through the params overload. Each translation uses it
        // exactly once, wherever its grammar puts it; {0} binds by argument index, not by its
        // place in the sentence.
        L.RegSTR(
            "ImagePacker: backed up to {0}",
            ("en-US", "ImagePacker: backed up to {0}"),
            ("ko-KR", "ImagePacker: {0} 로 백업했습니다."),
            ("ja-JP", "ImagePacker: {0} にバックアップしました"),
            ("zh-CN", "ImagePacker: 已备份到 {0}"),
            ("zh-TW", "ImagePacker: 已備份到 {0}"),
            ("fr-FR", "ImagePacker : sauvegarde effectuée dans {0}"),
            ("de-DE", "ImagePacker: Sicherung erstellt unter {0}"),
            ("it-IT", "ImagePacker: backup eseguito in {0}"),
            ("es-ES", "ImagePacker: copia de seguridad creada en {0}"),
            ("cs-CZ", "ImagePacker: zálohováno do {0}"),
            ("pl-PL", "ImagePacker: utworzono kopię zapasową w {0}"),
            ("pt-PT", "ImagePacker: cópia de segurança criada em {0}"),
            ("pt-BR", "ImagePacker: cópia de segurança criada em {0}"),
            ("ru-RU", "ImagePacker: резервная копия создана в {0}"));

        // The key has no placeholder, yet every translation ends with a second line holding only
        // {0}. Callers must therefore use the params overload, because nothing fills the
        // placeholder when the text is read through the one-argument overload.
        L.RegSTR(
            "ImagePacker: could not make the backup",
            ("en-US", "The backup could not be created, so the embedded images were kept." + System.Environment.NewLine + "{0}"),
            ("ko-KR", "백업을 만들지 못해 임베드 이미지를 지우지 않았습니다." + System.Environment.NewLine + "{0}"),
            ("ja-JP", "バックアップを作成できなかったため、埋め込み画像は残されました。\n{0}"),
            ("zh-CN", "无法创建备份,因此保留了嵌入的图像。\n{0}"),
            ("zh-TW", "無法建立備份,因此保留了內嵌的影像。\n{0}"),
            ("fr-FR", "La sauvegarde n'a pas pu être créée ; les images intégrées ont donc été conservées.\n{0}"),
            ("de-DE", "Die Sicherung konnte nicht erstellt werden, daher wurden die eingebetteten Bilder beibehalten.\n{0}"),
            ("it-IT", "Impossibile creare il backup, quindi le immagini incorporate sono state mantenute.\n{0}"),
            ("es-ES", "No se pudo crear la copia de seguridad, por lo que se conservaron las imágenes incrustadas.\n{0}"),
            ("cs-CZ", "Zálohu se nepodařilo vytvořit, proto byly vložené obrázky ponechány.\n{0}"),
            ("pl-PL", "Nie udało się utworzyć kopii zapasowej, więc osadzone obrazy zostały zachowane.\n{0}"),
            ("pt-PT", "Não foi possível criar a cópia de segurança, por isso as imagens incorporadas foram mantidas.\n{0}"),
            ("pt-BR", "Não foi possível criar a cópia de segurança, por isso as imagens incorporadas foram mantidas.\n{0}"),
            ("ru-RU", "Не удалось создать резервную копию, поэтому встроенные изображения сохранены.\n{0}"));

        // A plain label with no placeholders, looked up with the one-argument overload.
        L.RegSTR(
            "Export Folder",
            ("en-US", "Export Folder"),
            ("ko-KR", "내보내기 폴더"),
            ("ja-JP", "書き出しフォルダ"),
            ("zh-CN", "导出文件夹"),
            ("zh-TW", "匯出資料夾"),
            ("fr-FR", "Dossier d'export"),
            ("de-DE", "Exportordner"),
            ("it-IT", "Cartella di esportazione"),
            ("es-ES", "Carpeta de exportación"),
            ("cs-CZ", "Složka exportu"),
            ("pl-PL", "Folder eksportu"),
            ("pt-PT", "Pasta de exportação"),
            ("pt-BR", "Pasta de exportação"),
            ("ru-RU", "Папка экспорта"));

        // The key and the displayed text differ completely: the key is a short phrase, while the
        // text asks the user to save the file first. Callers must pass the key exactly as spelled
        // here, because the entry is registered under this exact string.
        L.RegSTR(
            "3dm file is not openned",
            ("en-US", "Save the 3dm file first. ImagePacker works on a saved file."),
            ("ko-KR", "3dm 파일을 먼저 저장하십시오. ImagePacker 는 저장된 파일에서 동작합니다."),
            ("ja-JP", "先に 3dm ファイルを保存してください。ImagePacker は保存済みのファイルで動作します。"),
            ("zh-CN", "请先保存 3dm 文件。ImagePacker 对已保存的文件进行操作。"),
            ("zh-TW", "請先儲存 3dm 檔案。ImagePacker 對已儲存的檔案進行操作。"),
            ("fr-FR", "Enregistrez d'abord le fichier 3dm. ImagePacker travaille sur un fichier enregistré."),
            ("de-DE", "Speichern Sie zuerst die 3dm-Datei. ImagePacker arbeitet mit einer gespeicherten Datei."),
            ("it-IT", "Salva prima il file 3dm. ImagePacker lavora su un file salvato."),
            ("es-ES", "Guarde primero el archivo 3dm. ImagePacker trabaja con un archivo guardado."),
            ("cs-CZ", "Nejprve uložte soubor 3dm. ImagePacker pracuje s uloženým souborem."),
            ("pl-PL", "Najpierw zapisz plik 3dm. ImagePacker działa na zapisanym pliku."),
            ("pt-PT", "Guarde primeiro o ficheiro 3dm. O ImagePacker trabalha num ficheiro guardado."),
            ("pt-BR", "Guarde primeiro o ficheiro 3dm. O ImagePacker trabalha num ficheiro guardado."),
            ("ru-RU", "Сначала сохраните файл 3dm. ImagePacker работает с сохранённым файлом."));

        // The key has no trailing period, but every stored text ends with sentence punctuation.
        // Callers should not add their own.
        L.RegSTR(
            "Select the export folder first",
            ("en-US", "Select the export folder first."),
            ("ko-KR", "내보낼 폴더를 먼저 지정하십시오."),
            ("ja-JP", "先に書き出しフォルダを選択してください。"),
            ("zh-CN", "请先选择导出文件夹。"),
            ("zh-TW", "請先選取匯出資料夾。"),
            ("fr-FR", "Sélectionnez d'abord le dossier d'export."),
            ("de-DE", "Wählen Sie zuerst den Exportordner."),
            ("it-IT", "Seleziona prima la cartella di esportazione."),
            ("es-ES", "Seleccione primero la carpeta de exportación."),
            ("cs-CZ", "Nejprve vyberte složku exportu."),
            ("pl-PL", "Najpierw wybierz folder eksportu."),
            ("pt-PT", "Selecione primeiro a pasta de exportação."),
            ("pt-BR", "Selecione primeiro a pasta de exportação."),
            ("ru-RU", "Сначала выберите папку экспорта."));

        // A two-line text with no placeholder. The key is a short summary, while the stored text
        // lists the three cases where nothing is exported: no image, every image already in the
        // folder, or images missing from disk.
        L.RegSTR(
            "No image to export",
            ("en-US", "Nothing to export." + System.Environment.NewLine + "The document has no image, or every image is already in that folder or missing from disk."),
            ("ko-KR", "내보낼 것이 없습니다." + System.Environment.NewLine + "이 문서에 이미지가 없거나, 모든 이미지가 이미 그 폴더에 있거나 디스크에서 사라졌습니다."),
            ("ja-JP", "書き出すものがありません。\nドキュメントに画像がないか、すべての画像がすでにそのフォルダにあるか、ディスク上に見つかりません。"),
            ("zh-CN", "没有可导出的内容。\n文档中没有图像,或所有图像已在该文件夹中或磁盘上已丢失。"),
            ("zh-TW", "沒有可匯出的內容。\n文件中沒有影像,或所有影像已在該資料夾中或磁碟上已遺失。"),
            ("fr-FR", "Rien à exporter.\nLe document ne contient aucune image, ou toutes les images sont déjà dans ce dossier ou introuvables sur le disque."),
            ("de-DE", "Nichts zu exportieren.\nDas Dokument enthält kein Bild, oder alle Bilder befinden sich bereits in diesem Ordner oder fehlen auf dem Datenträger."),
            ("it-IT", "Niente da esportare.\nIl documento non contiene immagini, oppure tutte le immagini sono già in quella cartella o mancano dal disco."),
            ("es-ES", "No hay nada que exportar.\nEl documento no tiene imágenes, o todas las imágenes ya están en esa carpeta o faltan en el disco."),
            ("cs-CZ", "Není co exportovat.\nDokument neobsahuje žádný obrázek, nebo jsou všechny obrázky již v dané složce či chybí na disku."),
            ("pl-PL", "Nie ma nic do wyeksportowania.\nDokument nie zawiera obrazów albo wszystkie obrazy są już w tym folderze lub brakuje ich na dysku."),
            ("pt-PT", "Nada para exportar.\nO documento não tem imagens, ou todas as imagens já estão nessa pasta ou não existem no disco."),
            ("pt-BR", "Nada para exportar.\nO documento não tem imagens, ou todas as imagens já estão nessa pasta ou não existem no disco."),
            ("ru-RU", "Нечего экспортировать.\nВ документе нет изображений, либо все изображения уже находятся в этой папке или отсутствуют на диске."));

        // Follows the same pattern as "No image to export", with a third case for factory content.
        // It has no placeholder, and the key holds only the first sentence, not the explanation
        // line.
        L.RegSTR(
            "None of the selected images could be exported",
            ("en-US", "None of the selected images could be exported." + System.Environment.NewLine + "They are already in that folder, missing from disk, or Rhino factory content."),
            ("ko-KR", "선택한 이미지 중 내보낼 수 있는 것이 없습니다." + System.Environment.NewLine + "이미 그 폴더에 있거나, 디스크에서 사라졌거나, Rhino 기본 콘텐트입니다."),
            ("ja-JP", "選択した画像はどれも書き出せませんでした。\nすでにそのフォルダにあるか、ディスク上に見つからないか、Rhino標準のコンテンツです。"),
            ("zh-CN", "所选图像均无法导出。\n它们已在该文件夹中、磁盘上已丢失,或属于 Rhino 内置内容。"),
            ("zh-TW", "所選影像均無法匯出。\n它們已在該資料夾中、磁碟上已遺失,或屬於 Rhino 內建內容。"),
            ("fr-FR", "Aucune des images sélectionnées n'a pu être exportée.\nElles sont déjà dans ce dossier, introuvables sur le disque ou fournies par défaut avec Rhino."),
            ("de-DE", "Keines der ausgewählten Bilder konnte exportiert werden.\nSie befinden sich bereits in diesem Ordner, fehlen auf dem Datenträger oder sind Rhino-Standardinhalte."),
            ("it-IT", "Nessuna delle immagini selezionate ha potuto essere esportata.\nSono già in quella cartella, mancano dal disco oppure sono contenuti predefiniti di Rhino."),
            ("es-ES", "No se pudo exportar ninguna de las imágenes seleccionadas.\nYa están en esa carpeta, faltan en el disco o son contenido predeterminado de Rhino."),
            ("cs-CZ", "Žádný z vybraných obrázků nešlo exportovat.\nJsou již v dané složce, chybí na disku nebo jde o výchozí obsah Rhina."),
            ("pl-PL", "Nie udało się wyeksportować żadnego z wybranych obrazów.\nSą już w tym folderze, brakuje ich na dysku lub są domyślną zawartością Rhino."),
            ("pt-PT", "Não foi possível exportar nenhuma das imagens selecionadas.\nJá estão nessa pasta, não existem no disco ou são conteúdo predefinido do Rhino."),
            ("pt-BR", "Não foi possível exportar nenhuma das imagens selecionadas.\nJá estão nessa pasta, não existem no disco ou são conteúdo predefinido do Rhino."),
            ("ru-RU", "Ни одно из выбранных изображений не удалось экспортировать.\nОни уже находятся в этой папке, отсутствуют на диске или являются стандартным содержимым Rhino."));

        // Takes two arguments, the count as {0} and the folder as {1}. Some locales build the
        // sentence around them differently, but each still refers to them by index, so callers
        // pass arguments in the same order for every locale.
        L.RegSTR(
            "ImagePacker: exported {0} image(s) to {1}",
            ("en-US", "ImagePacker: exported {0} image(s) to {1}"),
            ("ko-KR", "ImagePacker: 이미지 {0} 개를 {1} 에 내보냈습니다."),
            ("ja-JP", "ImagePacker: {0} 個の画像を {1} に書き出しました"),
            ("zh-CN", "ImagePacker: 已将 {0} 个图像导出到 {1}"),
            ("zh-TW", "ImagePacker: 已將 {0} 個影像匯出到 {1}"),
            ("fr-FR", "ImagePacker : {0} image(s) exportée(s) dans {1}"),
            ("de-DE", "ImagePacker: {0} Bild(er) nach {1} exportiert"),
            ("it-IT", "ImagePacker: {0} immagine/i esportata/e in {1}"),
            ("es-ES", "ImagePacker: {0} imagen(es) exportada(s) a {1}"),
            ("cs-CZ", "ImagePacker: exportováno obrázků: {0} do {1}"),
            ("pl-PL", "ImagePacker: wyeksportowano obrazy ({0}) do {1}"),
            ("pt-PT", "ImagePacker: {0} imagem(ns) exportada(s) para {1}"),
            ("pt-BR", "ImagePacker: {0} imagem(ns) exportada(s) para {1}"),
            ("ru-RU", "ImagePacker: экспортировано изображений: {0} в {1}"));

        // Takes two counts in a fixed order: {0} for images extracted from the 3dm and {1} for
        // images copied from disk. With (2, 5) the en-US text reads "ImagePacker: 2 extracted from
        // the 3dm, 5 copied from disk". Swapping the arguments would silently swap the meanings in
        // every locale.
        L.RegSTR(
            "ImagePacker: {0} extracted from the 3dm, {1} copied from disk",
            ("en-US", "ImagePacker: {0} extracted from the 3dm, {1} copied from disk"),
            ("ko-KR", "ImagePacker: 3dm 에서 꺼낸 것 {0} 개, 디스크에서 복사한 것 {1} 개"),
            ("ja-JP", "ImagePacker: 3dm から抽出 {0} 個、ディスクからコピー {1} 個"),
            ("zh-CN", "ImagePacker: 从 3dm 提取 {0} 个，从磁盘复制 {1} 个"),
            ("zh-TW", "ImagePacker: 從 3dm 擷取 {0} 個，從磁碟複製 {1} 個"),
            ("fr-FR", "ImagePacker : {0} extraite(s) du 3dm, {1} copiée(s) depuis le disque"),
            ("de-DE", "ImagePacker: {0} aus der 3dm extrahiert, {1} von der Festplatte kopiert"),
            ("it-IT", "ImagePacker: {0} estratte dal 3dm, {1} copiate dal disco"),
            ("es-ES", "ImagePacker: {0} extraídas del 3dm, {1} copiadas del disco"),
            ("cs-CZ", "ImagePacker: {0} extrahováno ze 3dm, {1} zkopírováno z disku"),
            ("pl-PL", "ImagePacker: {0} wyodrębniono z 3dm, {1} skopiowano z dysku"),
            ("pt-PT", "ImagePacker: {0} extraída(s) do 3dm, {1} copiada(s) do disco"),
            ("pt-BR", "ImagePacker: {0} extraída(s) do 3dm, {1} copiada(s) do disco"),
            ("ru-RU", "ImagePacker: {0} извлечено из 3dm, {1} скопировано с диска"));

        // The key stops at "image(s)", while the en-US text goes on with " in the 3dm.", so key
        // and display differ. {0} is a count of embedded images.
        L.RegSTR(
            "ImagePacker: embedding was left as it was - {0} embedded image(s)",
            ("en-US", "ImagePacker: embedding was left as it was - {0} embedded image(s) in the 3dm."),
            ("ko-KR", "ImagePacker: 이미지 포함 상태는 그대로 두었습니다 - 3dm 안의 포함 이미지 {0} 개."),
            ("ja-JP", "ImagePacker: 埋め込み状態はそのままにしました - 3dm 内の埋め込み画像 {0} 個。"),
            ("zh-CN", "ImagePacker: 嵌入状态保持不变 - 3dm 中有 {0} 个嵌入图像。"),
            ("zh-TW", "ImagePacker: 內嵌狀態保持不變 - 3dm 中有 {0} 個內嵌影像。"),
            ("fr-FR", "ImagePacker : l'incorporation est restée inchangée - {0} image(s) incorporée(s) dans le 3dm."),
            ("de-DE", "ImagePacker: Einbettung blieb unverändert - {0} eingebettete(s) Bild(er) in der 3dm."),
            ("it-IT", "ImagePacker: l'incorporamento è rimasto invariato - {0} immagine/i incorporata/e nel 3dm."),
            ("es-ES", "ImagePacker: la incrustación se dejó como estaba - {0} imagen(es) incrustada(s) en el 3dm."),
            ("cs-CZ", "ImagePacker: vložení zůstalo beze změny - vložených obrázků ve 3dm: {0}."),
            ("pl-PL", "ImagePacker: osadzenie pozostawiono bez zmian - osadzonych obrazów w 3dm: {0}."),
            ("pt-PT", "ImagePacker: a incorporação ficou como estava - {0} imagem(ns) incorporada(s) no 3dm."),
            ("pt-BR", "ImagePacker: a incorporação ficou como estava - {0} imagem(ns) incorporada(s) no 3dm."),
            ("ru-RU", "ImagePacker: встраивание оставлено без изменений - встроенных изображений в 3dm: {0}."));

        // {0} is an image count. The key matches the en-US text exactly, placeholder included.
        L.RegSTR(
            "ImagePacker: {0} image(s) were already in that folder",
            ("en-US", "ImagePacker: {0} image(s) were already in that folder"),
            ("ko-KR", "ImagePacker: 이미 그 폴더에 있던 이미지 {0} 개는 그대로 두었습니다."),
            ("ja-JP", "ImagePacker: {0} 個の画像はすでにそのフォルダにありました"),
            ("zh-CN", "ImagePacker: {0} 个图像已在该文件夹中"),
            ("zh-TW", "ImagePacker: {0} 個影像已在該資料夾中"),
            ("fr-FR", "ImagePacker : {0} image(s) se trouvaient déjà dans ce dossier"),
            ("de-DE", "ImagePacker: {0} Bild(er) waren bereits in diesem Ordner"),
            ("it-IT", "ImagePacker: {0} immagine/i erano già in quella cartella"),
            ("es-ES", "ImagePacker: {0} imagen(es) ya estaban en esa carpeta"),
            ("cs-CZ", "ImagePacker: obrázků již v této složce: {0}"),
            ("pl-PL", "ImagePacker: obrazów już w tym folderze: {0}"),
            ("pt-PT", "ImagePacker: {0} imagem(ns) já estavam nessa pasta"),
            ("pt-BR", "ImagePacker: {0} imagem(ns) já estavam nessa pasta"),
            ("ru-RU", "ImagePacker: изображений уже в этой папке: {0}"));

        // The key carries {0} and ends at "left alone", while every translation adds an
        // explanation after a dash. Only {0} appears, so a single argument is enough.
        L.RegSTR(
            "ImagePacker: {0} Rhino factory image(s) were left alone",
            ("en-US", "ImagePacker: {0} Rhino factory image(s) were left alone - they ship with Rhino, so copying them would only detach the document from the factory files."),
            ("ko-KR", "ImagePacker: Rhino 기본 콘텐트 이미지 {0} 개는 건드리지 않았습니다. Rhino 에 딸려 오는 파일이라 사본을 만들면 오히려 공장 파일과 끊깁니다."),
            ("ja-JP", "ImagePacker: Rhino 標準の画像 {0} 個はそのままにしました - Rhino に同梱されているため、コピーするとドキュメントが標準ファイルから切り離されてしまいます。"),
            ("zh-CN", "ImagePacker: {0} 个 Rhino 出厂图像未做处理 - 它们随 Rhino 一同提供，复制会使文档与出厂文件脱离。"),
            ("zh-TW", "ImagePacker: {0} 個 Rhino 出廠影像未做處理 - 它們隨 Rhino 一同提供，複製會使文件與出廠檔案脫離。"),
            ("fr-FR", "ImagePacker : {0} image(s) d'usine de Rhino laissée(s) telle(s) quelle(s) - elles sont fournies avec Rhino ; les copier ne ferait que détacher le document des fichiers d'usine."),
            ("de-DE", "ImagePacker: {0} Rhino-Standardbild(er) wurde(n) unverändert gelassen - sie werden mit Rhino geliefert, ein Kopieren würde das Dokument nur von den Standarddateien trennen."),
            ("it-IT", "ImagePacker: {0} immagine/i di fabbrica di Rhino lasciata/e invariata/e - sono fornite con Rhino, copiarle scollegherebbe solo il documento dai file di fabbrica."),
            ("es-ES", "ImagePacker: {0} imagen(es) de fábrica de Rhino se dejó/dejaron intacta(s) - se incluyen con Rhino, así que copiarlas solo desvincularía el documento de los archivos de fábrica."),
            ("cs-CZ", "ImagePacker: {0} výchozích obrázků Rhina bylo ponecháno beze změny - jsou součástí Rhina, jejich kopírování by dokument jen odpojilo od výchozích souborů."),
            ("pl-PL", "ImagePacker: {0} fabrycznych obrazów Rhino pozostawiono bez zmian - są dostarczane z Rhino, a ich kopiowanie tylko odłączyłoby dokument od plików fabrycznych."),
            ("pt-PT", "ImagePacker: {0} imagem(ns) de fábrica do Rhino deixada(s) como estava(m) - vêm com o Rhino, por isso copiá-las apenas desligaria o documento dos ficheiros de fábrica."),
            ("pt-BR", "ImagePacker: {0} imagem(ns) de fábrica do Rhino deixada(s) como estava(m) - vêm com o Rhino, por isso copiá-las apenas desligaria o documento dos ficheiros de fábrica."),
            ("ru-RU", "ImagePacker: заводских изображений Rhino оставлено без изменений: {0} - они поставляются с Rhino, а их копирование лишь отсоединило бы документ от заводских файлов."));

        // {0} is the saved location, filled through the params overload. Each translation places
        // it once.
        L.RegSTR(
            "ImagePacker: saved {0}",
            ("en-US", "ImagePacker: saved {0}"),
            ("ko-KR", "ImagePacker: {0} 에 저장했습니다."),
            ("ja-JP", "ImagePacker: {0} に保存しました"),
            ("zh-CN", "ImagePacker: 已保存到 {0}"),
            ("zh-TW", "ImagePacker: 已儲存到 {0}"),
            ("fr-FR", "ImagePacker : enregistré dans {0}"),
            ("de-DE", "ImagePacker: gespeichert unter {0}"),
            ("it-IT", "ImagePacker: salvato in {0}"),
            ("es-ES", "ImagePacker: guardado en {0}"),
            ("cs-CZ", "ImagePacker: uloženo do {0}"),
            ("pl-PL", "ImagePacker: zapisano w {0}"),
            ("pt-PT", "ImagePacker: guardado em {0}"),
            ("pt-BR", "ImagePacker: guardado em {0}"),
            ("ru-RU", "ImagePacker: сохранено в {0}"));

        // The key has no placeholder, but every translation has one, a count, on its first line,
        // and every translation runs to three lines. The option name _SaveTextures is kept
        // untranslated in every locale.
        L.RegSTR(
            "ImagePacker: the save did not drop the embedded images",
            ("en-US", "The file was saved, but {0} embedded image(s) are still in it, so its size did not shrink." + System.Environment.NewLine + "Rhino ignored the _SaveTextures option of the save command." + System.Environment.NewLine + "Check the Rhino command line for what actually ran, then try again."),
            ("ko-KR", "파일은 저장했지만 포함된 이미지 {0} 개가 그대로 남아 용량이 줄지 않았습니다." + System.Environment.NewLine + "저장 명령의 _SaveTextures 옵션이 Rhino 에 전달되지 않았습니다." + System.Environment.NewLine + "명령행에 실제로 실행된 내용을 확인한 뒤 다시 시도해 주십시오."),
            ("ja-JP", "ファイルは保存されましたが、埋め込み画像が{0}個残っているため、サイズは小さくなりませんでした。\nRhinoは保存コマンドの_SaveTexturesオプションを無視しました。\nRhinoのコマンドラインで実際に実行された内容を確認して、もう一度お試しください。"),
            ("zh-CN", "文件已保存,但其中仍有 {0} 个嵌入图像,因此文件大小没有缩小。\nRhino 忽略了保存命令的 _SaveTextures 选项。\n请查看 Rhino 命令行中实际执行的内容,然后重试。"),
            ("zh-TW", "檔案已儲存,但其中仍有 {0} 個內嵌影像,因此檔案大小沒有縮小。\nRhino 忽略了儲存指令的 _SaveTextures 選項。\n請查看 Rhino 指令列中實際執行的內容,然後再試一次。"),
            ("fr-FR", "Le fichier a été enregistré, mais {0} image(s) intégrée(s) y figurent encore ; sa taille n'a donc pas diminué.\nRhino a ignoré l'option _SaveTextures de la commande d'enregistrement.\nVérifiez dans la ligne de commande de Rhino ce qui a réellement été exécuté, puis réessayez."),
            ("de-DE", "Die Datei wurde gespeichert, enthält aber noch {0} eingebettete(s) Bild(er), daher ist ihre Größe nicht geschrumpft.\nRhino hat die Option _SaveTextures des Speichern-Befehls ignoriert.\nPrüfen Sie in der Rhino-Befehlszeile, was tatsächlich ausgeführt wurde, und versuchen Sie es erneut."),
            ("it-IT", "Il file è stato salvato, ma contiene ancora {0} immagine/i incorporata/e, quindi la sua dimensione non è diminuita.\nRhino ha ignorato l'opzione _SaveTextures del comando di salvataggio.\nControlla nella riga di comando di Rhino cosa è stato effettivamente eseguito, poi riprova."),
            ("es-ES", "El archivo se guardó, pero aún contiene {0} imagen(es) incrustada(s), por lo que su tamaño no se redujo.\nRhino ignoró la opción _SaveTextures del comando de guardado.\nRevise en la línea de comandos de Rhino lo que se ejecutó realmente y vuelva a intentarlo."),
            ("cs-CZ", "Soubor byl uložen, ale stále obsahuje vložené obrázky ({0}), takže se jeho velikost nezmenšila.\nRhino ignorovalo volbu _SaveTextures příkazu pro uložení.\nZkontrolujte v příkazovém řádku Rhina, co se skutečně provedlo, a zkuste to znovu."),
            ("pl-PL", "Plik został zapisany, ale nadal zawiera osadzone obrazy ({0}), więc jego rozmiar się nie zmniejszył.\nRhino zignorowało opcję _SaveTextures polecenia zapisu.\nSprawdź w wierszu poleceń Rhino, co faktycznie zostało wykonane, i spróbuj ponownie."),
            ("pt-PT", "O ficheiro foi guardado, mas ainda contém {0} imagem(ns) incorporada(s), por isso o tamanho não diminuiu.\nO Rhino ignorou a opção _SaveTextures do comando de gravação.\nVerifique na linha de comandos do Rhino o que foi realmente executado e tente novamente."),
            ("pt-BR", "O ficheiro foi guardado, mas ainda contém {0} imagem(ns) incorporada(s), por isso o tamanho não diminuiu.\nO Rhino ignorou a opção _SaveTextures do comando de gravação.\nVerifique na linha de comandos do Rhino o que foi realmente executado e tente novamente."),
            ("ru-RU", "Файл сохранён, но в нём всё ещё остаются встроенные изображения ({0}), поэтому его размер не уменьшился.\nRhino проигнорировал параметр _SaveTextures команды сохранения.\nПроверьте в командной строке Rhino, что было выполнено на самом деле, и повторите попытку."));

        // Takes two counts, render contents as {0} and materials as {1}. For example, (4, 2) in
        // en-US gives "ImagePacker: relinked 4 render content(s), 2 material(s)".
        L.RegSTR(
            "ImagePacker: relinked {0} render content(s), {1} material(s)",
            ("en-US", "ImagePacker: relinked {0} render content(s), {1} material(s)"),
            ("ko-KR", "ImagePacker: 렌더 콘텐트 {0} 개, 재질 {1} 개의 경로를 다시 연결했습니다."),
            ("ja-JP", "ImagePacker: レンダーコンテンツ {0} 個、マテリアル {1} 個のリンクを再設定しました"),
            ("zh-CN", "ImagePacker: 已重新链接 {0} 个渲染内容、{1} 个材质"),
            ("zh-TW", "ImagePacker: 已重新連結 {0} 個彩現內容、{1} 個材質"),
            ("fr-FR", "ImagePacker : {0} contenu(s) de rendu et {1} matériau(x) relié(s) à nouveau"),
            ("de-DE", "ImagePacker: {0} Render-Inhalt(e), {1} Material(ien) neu verknüpft"),
            ("it-IT", "ImagePacker: ricollegati {0} contenuti di rendering, {1} materiale/i"),
            ("es-ES", "ImagePacker: {0} contenido(s) de render y {1} material(es) revinculado(s)"),
            ("cs-CZ", "ImagePacker: znovu propojeno {0} renderovacích obsahů, {1} materiálů"),
            ("pl-PL", "ImagePacker: ponownie połączono {0} zawartości renderowania, {1} materiał(ów)"),
            ("pt-PT", "ImagePacker: {0} conteúdo(s) de render e {1} material(is) religado(s)"),
            ("pt-BR", "ImagePacker: {0} conteúdo(s) de render e {1} material(is) religado(s)"),
            ("ru-RU", "ImagePacker: заново связано {0} материалов рендера и {1} материал(ов)"));

        // The key speaks of widening the selection, while the stored text explains that all
        // embedded images were exported. There is no placeholder, so the one-argument overload
        // fits.
        L.RegSTR(
            "ImagePacker: the selection was widened to all embedded images",
            ("en-US", "ImagePacker: deleting embedded images drops all of them, so every embedded image was exported - not only the selected ones."),
            ("ko-KR", "ImagePacker: 임베드 이미지를 삭제하면 전부 사라지므로, 선택한 것뿐 아니라 포함된 이미지 전부를 내보냈습니다."),
            ("ja-JP", "ImagePacker: 埋め込み画像を削除するとすべて失われるため、選択したものだけでなくすべての埋め込み画像を書き出しました。"),
            ("zh-CN", "ImagePacker: 删除嵌入图像会丢弃全部嵌入图像，因此已导出所有嵌入图像，而不仅是所选图像。"),
            ("zh-TW", "ImagePacker: 刪除內嵌影像會捨棄全部內嵌影像，因此已匯出所有內嵌影像，而不僅是所選影像。"),
            ("fr-FR", "ImagePacker : la suppression des images incorporées les supprime toutes ; toutes les images incorporées ont donc été exportées, pas seulement celles sélectionnées."),
            ("de-DE", "ImagePacker: Das Löschen eingebetteter Bilder entfernt alle davon, daher wurden alle eingebetteten Bilder exportiert - nicht nur die ausgewählten."),
            ("it-IT", "ImagePacker: eliminando le immagini incorporate vengono perse tutte, quindi sono state esportate tutte le immagini incorporate, non solo quelle selezionate."),
            ("es-ES", "ImagePacker: al eliminar las imágenes incrustadas se pierden todas, por lo que se exportaron todas las imágenes incrustadas, no solo las seleccionadas."),
            ("cs-CZ", "ImagePacker: smazáním vložených obrázků se ztratí všechny, proto byly exportovány všechny vložené obrázky, nejen vybrané."),
            ("pl-PL", "ImagePacker: usunięcie osadzonych obrazów usuwa je wszystkie, dlatego wyeksportowano wszystkie osadzone obrazy, a nie tylko zaznaczone."),
            ("pt-PT", "ImagePacker: eliminar as imagens incorporadas remove-as todas, por isso foram exportadas todas as imagens incorporadas, não apenas as selecionadas."),
            ("pt-BR", "ImagePacker: eliminar as imagens incorporadas remove-as todas, por isso foram exportadas todas as imagens incorporadas, não apenas as selecionadas."),
            ("ru-RU", "ImagePacker: удаление встроенных изображений удаляет их все, поэтому экспортированы все встроенные изображения, а не только выбранные."));

        // {0} is a count of texture files. The key ends at "resolved", and every stored text adds
        // a second sentence after it.
        L.RegSTR(
            "ImagePacker: {0} texture file(s) could not be resolved",
            ("en-US", "ImagePacker: {0} texture file(s) could not be resolved. The embedded images were kept so that nothing is lost."),
            ("ko-KR", "ImagePacker: 텍스처 파일 {0} 개의 경로를 찾지 못했습니다. 이미지가 사라지지 않도록 임베드 이미지는 지우지 않았습니다."),
            ("ja-JP", "ImagePacker: {0} 個のテクスチャファイルを解決できませんでした。何も失われないよう、埋め込み画像は残しました。"),
            ("zh-CN", "ImagePacker: 有 {0} 个纹理文件无法解析。为避免丢失任何内容，已保留嵌入图像。"),
            ("zh-TW", "ImagePacker: 有 {0} 個紋理檔案無法解析。為避免遺失任何內容，已保留內嵌影像。"),
            ("fr-FR", "ImagePacker : {0} fichier(s) de texture n'ont pas pu être résolus. Les images incorporées ont été conservées pour ne rien perdre."),
            ("de-DE", "ImagePacker: {0} Texturdatei(en) konnten nicht aufgelöst werden. Die eingebetteten Bilder wurden behalten, damit nichts verloren geht."),
            ("it-IT", "ImagePacker: impossibile risolvere {0} file di texture. Le immagini incorporate sono state mantenute per non perdere nulla."),
            ("es-ES", "ImagePacker: no se pudieron resolver {0} archivo(s) de textura. Se conservaron las imágenes incrustadas para no perder nada."),
            ("cs-CZ", "ImagePacker: nepodařilo se vyřešit souborů textur: {0}. Vložené obrázky byly ponechány, aby se nic neztratilo."),
            ("pl-PL", "ImagePacker: nie udało się rozwiązać plików tekstur: {0}. Osadzone obrazy zachowano, aby nic nie zostało utracone."),
            ("pt-PT", "ImagePacker: não foi possível resolver {0} ficheiro(s) de textura. As imagens incorporadas foram mantidas para não perder nada."),
            ("pt-BR", "ImagePacker: não foi possível resolver {0} ficheiro(s) de textura. As imagens incorporadas foram mantidas para não perder nada."),
            ("ru-RU", "ImagePacker: не удалось разрешить файлов текстур: {0}. Встроенные изображения сохранены, чтобы ничего не потерять."));

        // A short prefix form: the caller's value fills {0}, after a dash separator in every
        // translation.
        L.RegSTR(
            "ImagePacker: unresolved - {0}",
            ("en-US", "ImagePacker: unresolved - {0}"),
            ("ko-KR", "ImagePacker: 경로 확인 실패 - {0}"),
            ("ja-JP", "ImagePacker: 未解決 - {0}"),
            ("zh-CN", "ImagePacker: 未解析 - {0}"),
            ("zh-TW", "ImagePacker: 未解析 - {0}"),
            ("fr-FR", "ImagePacker : non résolu - {0}"),
            ("de-DE", "ImagePacker: nicht aufgelöst - {0}"),
            ("it-IT", "ImagePacker: non risolto - {0}"),
            ("es-ES", "ImagePacker: sin resolver - {0}"),
            ("cs-CZ", "ImagePacker: nevyřešeno - {0}"),
            ("pl-PL", "ImagePacker: nierozwiązano - {0}"),
            ("pt-PT", "ImagePacker: não resolvido - {0}"),
            ("pt-BR", "ImagePacker: não resolvido - {0}"),
            ("ru-RU", "ImagePacker: не разрешено - {0}"));

        // Both the key and the text end with " - {0}". The stored text adds a parenthetical before
        // the dash that the key lacks, and {0} is the last element in every translation.
        L.RegSTR(
            "ImagePacker: no source image in the document - {0}",
            ("en-US", "ImagePacker: the document holds no source image for this texture (only a render cache path, which is machine-local) - {0}"),
            ("ko-KR", "ImagePacker: 이 텍스처의 원본 이미지가 문서에 없습니다 (PC 안에서만 유효한 렌더 캐시 경로만 남아 있습니다) - {0}"),
            ("ja-JP", "ImagePacker: このテクスチャの元画像がドキュメントにありません (このマシン上でのみ有効なレンダーキャッシュのパスだけが残っています) - {0}"),
            ("zh-CN", "ImagePacker: 文档中没有此纹理的源图像 (只有仅在本机有效的渲染缓存路径) - {0}"),
            ("zh-TW", "ImagePacker: 文件中沒有此紋理的來源影像 (只有僅在本機有效的彩現快取路徑) - {0}"),
            ("fr-FR", "ImagePacker : le document ne contient pas d'image source pour cette texture (uniquement un chemin de cache de rendu, propre à la machine) - {0}"),
            ("de-DE", "ImagePacker: Das Dokument enthält kein Quellbild für diese Textur (nur einen Render-Cache-Pfad, der nur auf diesem Rechner gilt) - {0}"),
            ("it-IT", "ImagePacker: il documento non contiene un'immagine sorgente per questa texture (solo un percorso della cache di rendering, valido solo su questa macchina) - {0}"),
            ("es-ES", "ImagePacker: el documento no contiene imagen de origen para esta textura (solo una ruta de caché de render, válida solo en este equipo) - {0}"),
            ("cs-CZ", "ImagePacker: dokument neobsahuje zdrojový obrázek této textury (pouze cestu k mezipaměti renderu, platnou jen na tomto počítači) - {0}"),
            ("pl-PL", "ImagePacker: dokument nie zawiera obrazu źródłowego tej tekstury (tylko ścieżkę pamięci podręcznej renderowania, ważną tylko na tym komputerze) - {0}"),
            ("pt-PT", "ImagePacker: o documento não contém imagem de origem para esta textura (apenas um caminho da cache de render, válido só nesta máquina) - {0}"),
            ("pt-BR", "ImagePacker: o documento não contém imagem de origem para esta textura (apenas um caminho da cache de render, válido só nesta máquina) - {0}"),
            ("ru-RU", "ImagePacker: в документе нет исходного изображения для этой текстуры (только путь кэша рендера, действительный лишь на этом компьютере) - {0}"));

        // A generic failure line. {0} is whatever the caller passes, placed after a dash in every
        // locale. As with every other RegSTR call, an entry added below this one is registered
        // during the same one-time static construction.
        L.RegSTR(
            "ImagePacker: failed - {0}",
            ("en-US", "ImagePacker: failed - {0}"),
            ("ko-KR", "ImagePacker: 실패 - {0}"),
            ("ja-JP", "ImagePacker: 失敗 - {0}"),
            ("zh-CN", "ImagePacker: 失败 - {0}"),
            ("zh-TW", "ImagePacker: 失敗 - {0}"),
            ("fr-FR", "ImagePacker : échec - {0}"),
            ("de-DE", "ImagePacker: fehlgeschlagen - {0}"),
            ("it-IT", "ImagePacker: non riuscito - {0}"),
            ("es-ES", "ImagePacker: error - {0}"),
            ("cs-CZ", "ImagePacker: selhalo - {0}"),
            ("pl-PL", "ImagePacker: niepowodzenie - {0}"),
            ("pt-PT", "ImagePacker: falhou - {0}"),
            ("pt-BR", "ImagePacker: falhou - {0}"),
            ("ru-RU", "ImagePacker: сбой - {0}"));
    }
}
