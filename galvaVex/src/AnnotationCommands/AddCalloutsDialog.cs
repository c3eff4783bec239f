/*
 * Lets the user tune a callout recipe in a dialog, and every change redraws a full preview in the
 * active Rhino document. When the dialog closes, that preview is either kept or removed. The
 * constructor reads remembered values from an ini file, fills the choice lists, wires each control
 * to Refresh and builds the layout. Refresh deletes the objects it drew last time (tracked in
 * _drawn) and asks CalloutPlan.Build for placements. It then adds one group per spot, optionally a
 * parts table, and hands guide curves to a display conduit. Accepted keeps the preview objects,
 * Cancelled deletes them, and both write the current settings back to the ini file.
 */
using galvaVex.UI;
using galvaVex.Utilities;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Commands;
using Rhino.UI;
using ZensaVan.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using Color = System.Drawing.Color;
using Font = Rhino.DocObjects.Font;

namespace galvaVex.AnnotationCommands {
  /// <summary>
  /// Edits the callout recipe against a live preview, then draws one callout per chosen mesh.
  /// Each callout sits in its own group, and a parts table can be drawn next to them.
  /// </summary>
  internal class AddCalloutsDialog : GadgetDialog<bool> {
    /// <summary>
    /// Section name under which every setting of this dialog is kept in the ini file.
    /// </summary>
    const string SECTION = "addcallouts";

    /// <summary>
    /// Two lists exist so that "Pick" is offered only when the caller allows picking; Fill,
    /// Sorting, Remember and the constructor all choose between them by _canPick.
    /// </summary>
    static readonly string[] SORTS_WITH_PICK = { "X", "Y", "X+Y", "Pick", "Radial", "Spiral", "Zigzag" };
    static readonly string[] SORTS = { "X", "Y", "X+Y", "Radial", "Spiral", "Zigzag" };
    /// <summary>
    /// Listed from lightest to heaviest; Stamp treats index 6 and above as bold.
    /// </summary>
    static readonly string[] WEIGHTS = { "Thin", "Ultralight", "Light", "Normal", "Medium", "Semibold", "Bold", "Ultrabold", "Heavy" };

    /// <summary>
    /// Order matters here. Register must come before any L.STR lookup, and Fill must run after
    /// _canPick is set and before any SelectedIndex is assigned. The selections are set before
    /// Listen, so loading them does not fire Refresh. Build and the first Refresh come last, once
    /// every control and the table position exist.
    /// </summary>
    public AddCalloutsDialog(RhinoDoc doc, List<Mesh> v_meshes, List<Guid> v_ids, bool b_onLayout, bool b_canPick, bool b_table) {
      Register();
      Title = L.STR("Title");

      _meshes = v_meshes;
      _ids = v_ids;
      _onLayout = b_onLayout;
      _canPick = b_canPick;

      string s = IniPath;
      // The second Spin argument is the number of decimal places; only the max step is a whole
      // number, so it gets 0.
      _wide = Spin(UTL.GetSetting(s, SECTION, "width", 10d), 1);
      _high = Spin(UTL.GetSetting(s, SECTION, "height", 5d), 1);
      _offset = Spin(UTL.GetSetting(s, SECTION, "offset", 0d), 1);
      _textHeight = Spin(UTL.GetSetting(s, SECTION, "fontsize", 3d), 1);
      _guideSpace = Spin(UTL.GetSetting(s, SECTION, "guidespace", 20d), 1);
      _distance = Spin(UTL.GetSetting(s, SECTION, "distance", 30d), 1);
      _maxStep = Spin(UTL.GetSetting(s, SECTION, "maxstep", 10d), 0);
      _angle = Spin(UTL.GetSetting(s, SECTION, "angle", 30d), 1);
      _angleRange = Spin(UTL.GetSetting(s, SECTION, "anglerange", 120d), 1);
      _planeAngle = Spin(UTL.GetSetting(s, SECTION, "planeangle", 0d), 1);
      _planeShift = Spin(UTL.GetSetting(s, SECTION, "shift", 0d), 1);
      _tableText = Spin(UTL.GetSetting(s, SECTION, "tablefontsize", 3d), 1);
      _lineHeight = Spin(UTL.GetSetting(s, SECTION, "lineheight", 5d), 1);
      _cellMargin = Spin(UTL.GetSetting(s, SECTION, "cellmargin", 3d), 1);
      Fill();

      // A stored index outside the list that was built falls back to the first entry.
      _kind.SelectedIndex = Clamp(UTL.GetSetting(s, SECTION, "callouttype", 0), 2);
      // The counts match the items Fill adds: two kinds, three search directions and three
      // numbering styles.
      _spread.SelectedIndex = Clamp(UTL.GetSetting(s, SECTION, "direction", 0), 3);
      _numbering.SelectedIndex = Clamp(UTL.GetSetting(s, SECTION, "texttype", 0), 3);
      // The sort index is stored under two keys because the two sort lists differ. Index 3 is
      // "Pick" when picking is allowed and "Radial" when it is not, so one shared key would load
      // the wrong sort after switching.
      _sort.SelectedIndex = Clamp(UTL.GetSetting(s, SECTION, b_canPick ? "sorttype_pick" : "sorttype_nopick", 0), b_canPick ? SORTS_WITH_PICK.Length : SORTS.Length);
      _showGuide.Checked = UTL.GetSetting(s, SECTION, "showguide", true);
      _showPlane.Checked = UTL.GetSetting(s, SECTION, "showplane", true);
      _endPoint.Checked = UTL.GetSetting(s, SECTION, "addendpt", true);
      _reverse.Checked = UTL.GetSetting(s, SECTION, "reversesort", false);
      // Table drawing starts from the caller's flag, not from a remembered setting.
      _drawTable.Checked = b_table;

      // The column order is read first so the on/off flags can be sized to match its length.
      _columns = Columns(UTL.GetSetting(s, SECTION, "tablecolumns", ""));
      _used = Flags(UTL.GetSetting(s, SECTION, "tableused", ""), _columns.Count);

      BoundingBox box = BoundingBox.Empty;
      // The box around every mesh places the default table 50 units below its lower corner; with
      // no meshes the box stays invalid and the table starts at the origin.
      foreach (Mesh mesh in _meshes) box.Union(mesh.GetBoundingBox(true));
      _tableAt = box.IsValid ? new Point3d(box.Min.X, box.Min.Y - 50, box.Min.Z) : Point3d.Origin;

      Listen();
      Build(Layout());
      // The conduit and the mouse callback are switched on before the first Refresh so its guides
      // show at once; OnClosed switches both off again.
      _guides.Enabled = true;
      _arrowClick = new ArrowClick(this) { Enabled = true };
      // Draws the first preview straight away, so callouts appear in the document before the user
      // touches anything.
      Refresh();
    }

    /// <summary>
    /// Registers the localized text for each key later read through L.STR, one tuple per culture;
    /// lookups use the keys, not the English text.
    /// </summary>
    void Register() {
      L.RegSTR("Title", ("en-US", "Add callouts"), ("ko-KR", "번호 추가"), ("ja-JP", "コールアウトを追加"), ("zh-CN", "添加标注"), ("zh-TW", "加入標註"), ("fr-FR", "Ajouter des légendes"), ("de-DE", "Beschriftungen hinzufügen"), ("it-IT", "Aggiungi callout"), ("es-ES", "Añadir llamadas"), ("cs-CZ", "Přidat popisky"), ("pl-PL", "Dodaj oznaczenia"), ("pt-PT", "Adicionar chamadas"), ("pt-BR", "Adicionar chamadas"), ("ru-RU", "Добавить выноски"));

      L.RegSTR("Callout", ("en-US", "Callout"), ("ko-KR", "콜아웃"), ("ja-JP", "コールアウト"), ("zh-CN", "标注"), ("zh-TW", "標註"), ("fr-FR", "Légende"), ("de-DE", "Beschriftung"), ("it-IT", "Callout"), ("es-ES", "Llamada"), ("cs-CZ", "Popisek"), ("pl-PL", "Oznaczenie"), ("pt-PT", "Chamada"), ("pt-BR", "Chamada"), ("ru-RU", "Выноска"));
      L.RegSTR("Sort", ("en-US", "Sort"), ("ko-KR", "정렬"), ("ja-JP", "並べ替え"), ("zh-CN", "排序"), ("zh-TW", "排序"), ("fr-FR", "Tri"), ("de-DE", "Sortieren"), ("it-IT", "Ordina"), ("es-ES", "Ordenar"), ("cs-CZ", "Řazení"), ("pl-PL", "Sortuj"), ("pt-PT", "Ordenar"), ("pt-BR", "Ordenar"), ("ru-RU", "Сортировка"));
      L.RegSTR("Search", ("en-US", "Search position"), ("ko-KR", "위치 검색"), ("ja-JP", "位置を検索"), ("zh-CN", "搜索位置"), ("zh-TW", "搜尋位置"), ("fr-FR", "Position de recherche"), ("de-DE", "Suchposition"), ("it-IT", "Posizione di ricerca"), ("es-ES", "Posición de búsqueda"), ("cs-CZ", "Pozice hledání"), ("pl-PL", "Pozycja wyszukiwania"), ("pt-PT", "Posição de pesquisa"), ("pt-BR", "Posição de pesquisa"), ("ru-RU", "Позиция поиска"));
      L.RegSTR("Table", ("en-US", "Table"), ("ko-KR", "표"), ("ja-JP", "表"), ("zh-CN", "表格"), ("zh-TW", "表格"), ("fr-FR", "Tableau"), ("de-DE", "Tabelle"), ("it-IT", "Tabella"), ("es-ES", "Tabla"), ("cs-CZ", "Tabulka"), ("pl-PL", "Tabela"), ("pt-PT", "Tabela"), ("pt-BR", "Tabela"), ("ru-RU", "Таблица"));

      L.RegSTR("Type", ("en-US", "Type:"), ("ko-KR", "종류:"), ("ja-JP", "種類:"), ("zh-CN", "类型:"), ("zh-TW", "類型:"), ("fr-FR", "Type :"), ("de-DE", "Typ:"), ("it-IT", "Tipo:"), ("es-ES", "Tipo:"), ("cs-CZ", "Typ:"), ("pl-PL", "Typ:"), ("pt-PT", "Tipo:"), ("pt-BR", "Tipo:"), ("ru-RU", "Тип:"));
      L.RegSTR("Width", ("en-US", "Width:"), ("ko-KR", "폭:"), ("ja-JP", "幅:"), ("zh-CN", "宽度:"), ("zh-TW", "寬度:"), ("fr-FR", "Largeur :"), ("de-DE", "Breite:"), ("it-IT", "Larghezza:"), ("es-ES", "Ancho:"), ("cs-CZ", "Šířka:"), ("pl-PL", "Szerokość:"), ("pt-PT", "Largura:"), ("pt-BR", "Largura:"), ("ru-RU", "Ширина:"));
      L.RegSTR("Diameter", ("en-US", "Diameter:"), ("ko-KR", "직경:"), ("ja-JP", "直径:"), ("zh-CN", "直径:"), ("zh-TW", "直徑:"), ("fr-FR", "Diamètre :"), ("de-DE", "Durchmesser:"), ("it-IT", "Diametro:"), ("es-ES", "Diámetro:"), ("cs-CZ", "Průměr:"), ("pl-PL", "Średnica:"), ("pt-PT", "Diâmetro:"), ("pt-BR", "Diâmetro:"), ("ru-RU", "Диаметр:"));
      L.RegSTR("Height", ("en-US", "Height:"), ("ko-KR", "높이:"), ("ja-JP", "高さ:"), ("zh-CN", "高度:"), ("zh-TW", "高度:"), ("fr-FR", "Hauteur :"), ("de-DE", "Höhe:"), ("it-IT", "Altezza:"), ("es-ES", "Altura:"), ("cs-CZ", "Výška:"), ("pl-PL", "Wysokość:"), ("pt-PT", "Altura:"), ("pt-BR", "Altura:"), ("ru-RU", "Высота:"));
      L.RegSTR("Offset", ("en-US", "Offset:"), ("ko-KR", "오프셋:"), ("ja-JP", "オフセット:"), ("zh-CN", "偏移:"), ("zh-TW", "偏移:"), ("fr-FR", "Décalage :"), ("de-DE", "Versatz:"), ("it-IT", "Offset:"), ("es-ES", "Desfase:"), ("cs-CZ", "Odsazení:"), ("pl-PL", "Odsunięcie:"), ("pt-PT", "Deslocamento:"), ("pt-BR", "Deslocamento:"), ("ru-RU", "Смещение:"));
      L.RegSTR("Font", ("en-US", "Font:"), ("ko-KR", "폰트:"), ("ja-JP", "フォント:"), ("zh-CN", "字体:"), ("zh-TW", "字型:"), ("fr-FR", "Police :"), ("de-DE", "Schriftart:"), ("it-IT", "Carattere:"), ("es-ES", "Fuente:"), ("cs-CZ", "Písmo:"), ("pl-PL", "Czcionka:"), ("pt-PT", "Tipo de letra:"), ("pt-BR", "Tipo de letra:"), ("ru-RU", "Шрифт:"));
      L.RegSTR("Font size", ("en-US", "Font size:"), ("ko-KR", "폰트 크기:"), ("ja-JP", "フォントサイズ:"), ("zh-CN", "字号:"), ("zh-TW", "字型大小:"), ("fr-FR", "Taille de police :"), ("de-DE", "Schriftgröße:"), ("it-IT", "Dimensione carattere:"), ("es-ES", "Tamaño de fuente:"), ("cs-CZ", "Velikost písma:"), ("pl-PL", "Rozmiar czcionki:"), ("pt-PT", "Tamanho do tipo:"), ("pt-BR", "Tamanho do tipo:"), ("ru-RU", "Размер шрифта:"));
      L.RegSTR("Style", ("en-US", "Style:"), ("ko-KR", "스타일:"), ("ja-JP", "スタイル:"), ("zh-CN", "样式:"), ("zh-TW", "樣式:"), ("fr-FR", "Style :"), ("de-DE", "Stil:"), ("it-IT", "Stile:"), ("es-ES", "Estilo:"), ("cs-CZ", "Styl:"), ("pl-PL", "Styl:"), ("pt-PT", "Estilo:"), ("pt-BR", "Estilo:"), ("ru-RU", "Стиль:"));

      L.RegSTR("Show guide", ("en-US", "Show guide"), ("ko-KR", "가이드 표시"), ("ja-JP", "ガイドを表示"), ("zh-CN", "显示引导线"), ("zh-TW", "顯示引導線"), ("fr-FR", "Afficher le guide"), ("de-DE", "Führung anzeigen"), ("it-IT", "Mostra guida"), ("es-ES", "Mostrar guía"), ("cs-CZ", "Zobrazit vodítko"), ("pl-PL", "Pokaż prowadnicę"), ("pt-PT", "Mostrar guia"), ("pt-BR", "Mostrar guia"), ("ru-RU", "Показать направляющую"));
      L.RegSTR("Show plane", ("en-US", "Show plane"), ("ko-KR", "기준면 표시"), ("ja-JP", "平面を表示"), ("zh-CN", "显示平面"), ("zh-TW", "顯示平面"), ("fr-FR", "Afficher le plan"), ("de-DE", "Ebene anzeigen"), ("it-IT", "Mostra piano"), ("es-ES", "Mostrar plano"), ("cs-CZ", "Zobrazit rovinu"), ("pl-PL", "Pokaż płaszczyznę"), ("pt-PT", "Mostrar plano"), ("pt-BR", "Mostrar plano"), ("ru-RU", "Показать плоскость"));
      L.RegSTR("Reverse", ("en-US", "Reverse"), ("ko-KR", "역방향"), ("ja-JP", "反転"), ("zh-CN", "反转"), ("zh-TW", "反轉"), ("fr-FR", "Inverser"), ("de-DE", "Umkehren"), ("it-IT", "Inverti"), ("es-ES", "Invertir"), ("cs-CZ", "Obrátit"), ("pl-PL", "Odwróć"), ("pt-PT", "Inverter"), ("pt-BR", "Inverter"), ("ru-RU", "Обратить"));
      L.RegSTR("Guide space", ("en-US", "Guide space:"), ("ko-KR", "가이드 간격:"), ("ja-JP", "ガイド間隔:"), ("zh-CN", "引导线间距:"), ("zh-TW", "引導線間距:"), ("fr-FR", "Espacement du guide :"), ("de-DE", "Führungsabstand:"), ("it-IT", "Spaziatura guida:"), ("es-ES", "Espaciado de guía:"), ("cs-CZ", "Rozestup vodítka:"), ("pl-PL", "Odstęp prowadnicy:"), ("pt-PT", "Espaçamento da guia:"), ("pt-BR", "Espaçamento da guia:"), ("ru-RU", "Шаг направляющей:"));
      L.RegSTR("Direction", ("en-US", "Direction:"), ("ko-KR", "방향:"), ("ja-JP", "方向:"), ("zh-CN", "方向:"), ("zh-TW", "方向:"), ("fr-FR", "Direction :"), ("de-DE", "Richtung:"), ("it-IT", "Direzione:"), ("es-ES", "Dirección:"), ("cs-CZ", "Směr:"), ("pl-PL", "Kierunek:"), ("pt-PT", "Direção:"), ("pt-BR", "Direção:"), ("ru-RU", "Направление:"));
      L.RegSTR("Distance", ("en-US", "Distance:"), ("ko-KR", "거리:"), ("ja-JP", "距離:"), ("zh-CN", "距离:"), ("zh-TW", "距離:"), ("fr-FR", "Distance :"), ("de-DE", "Abstand:"), ("it-IT", "Distanza:"), ("es-ES", "Distancia:"), ("cs-CZ", "Vzdálenost:"), ("pl-PL", "Odległość:"), ("pt-PT", "Distância:"), ("pt-BR", "Distância:"), ("ru-RU", "Расстояние:"));
      L.RegSTR("Max step", ("en-US", "Max step:"), ("ko-KR", "최대 단계:"), ("ja-JP", "最大ステップ:"), ("zh-CN", "最大步长:"), ("zh-TW", "最大步長:"), ("fr-FR", "Pas max. :"), ("de-DE", "Max. Schritt:"), ("it-IT", "Passo max:"), ("es-ES", "Paso máx.:"), ("cs-CZ", "Max. krok:"), ("pl-PL", "Maks. krok:"), ("pt-PT", "Passo máx.:"), ("pt-BR", "Passo máx.:"), ("ru-RU", "Макс. шаг:"));
      L.RegSTR("Angle", ("en-US", "Angle:"), ("ko-KR", "각도:"), ("ja-JP", "角度:"), ("zh-CN", "角度:"), ("zh-TW", "角度:"), ("fr-FR", "Angle :"), ("de-DE", "Winkel:"), ("it-IT", "Angolo:"), ("es-ES", "Ángulo:"), ("cs-CZ", "Úhel:"), ("pl-PL", "Kąt:"), ("pt-PT", "Ângulo:"), ("pt-BR", "Ângulo:"), ("ru-RU", "Угол:"));
      L.RegSTR("Angle range", ("en-US", "Angle range:"), ("ko-KR", "각도 범위:"), ("ja-JP", "角度範囲:"), ("zh-CN", "角度范围:"), ("zh-TW", "角度範圍:"), ("fr-FR", "Plage d'angle :"), ("de-DE", "Winkelbereich:"), ("it-IT", "Intervallo angolo:"), ("es-ES", "Rango de ángulo:"), ("cs-CZ", "Rozsah úhlu:"), ("pl-PL", "Zakres kąta:"), ("pt-PT", "Intervalo de ângulo:"), ("pt-BR", "Intervalo de ângulo:"), ("ru-RU", "Диапазон углов:"));
      L.RegSTR("Plane angle", ("en-US", "Plane angle:"), ("ko-KR", "기준면 각도:"), ("ja-JP", "平面の角度:"), ("zh-CN", "平面角度:"), ("zh-TW", "平面角度:"), ("fr-FR", "Angle du plan :"), ("de-DE", "Ebenenwinkel:"), ("it-IT", "Angolo piano:"), ("es-ES", "Ángulo del plano:"), ("cs-CZ", "Úhel roviny:"), ("pl-PL", "Kąt płaszczyzny:"), ("pt-PT", "Ângulo do plano:"), ("pt-BR", "Ângulo do plano:"), ("ru-RU", "Угол плоскости:"));
      L.RegSTR("Plane shift", ("en-US", "Plane shift:"), ("ko-KR", "기준면 Z 이동:"), ("ja-JP", "平面のシフト:"), ("zh-CN", "平面偏移:"), ("zh-TW", "平面偏移:"), ("fr-FR", "Décalage du plan :"), ("de-DE", "Ebenenverschiebung:"), ("it-IT", "Spostamento piano:"), ("es-ES", "Desplazamiento del plano:"), ("cs-CZ", "Posun roviny:"), ("pl-PL", "Przesunięcie płaszczyzny:"), ("pt-PT", "Deslocamento do plano:"), ("pt-BR", "Deslocamento do plano:"), ("ru-RU", "Сдвиг плоскости:"));
      L.RegSTR("Add end pt", ("en-US", "Add end pt"), ("ko-KR", "끝점추가"), ("ja-JP", "終点を追加"), ("zh-CN", "添加端点"), ("zh-TW", "新增端點"), ("fr-FR", "Ajouter fin"), ("de-DE", "Endpunkt hinzu"), ("it-IT", "Aggiungi fine"), ("es-ES", "Añadir final"), ("cs-CZ", "Přidat konec"), ("pl-PL", "Dodaj koniec"), ("pt-PT", "Adicionar fim"), ("pt-BR", "Adicionar fim"), ("ru-RU", "Добавить конец"));
      L.RegSTR("Text type", ("en-US", "Text type:"), ("ko-KR", "문자종류:"), ("ja-JP", "テキストの種類:"), ("zh-CN", "文字类型:"), ("zh-TW", "文字類型:"), ("fr-FR", "Type de texte :"), ("de-DE", "Texttyp:"), ("it-IT", "Tipo di testo:"), ("es-ES", "Tipo de texto:"), ("cs-CZ", "Typ textu:"), ("pl-PL", "Typ tekstu:"), ("pt-PT", "Tipo de texto:"), ("pt-BR", "Tipo de texto:"), ("ru-RU", "Тип текста:"));

      L.RegSTR("Draw table", ("en-US", "Draw table"), ("ko-KR", "표 그리기"), ("ja-JP", "表を描く"), ("zh-CN", "绘制表格"), ("zh-TW", "繪製表格"), ("fr-FR", "Tracer le tableau"), ("de-DE", "Tabelle zeichnen"), ("it-IT", "Disegna tabella"), ("es-ES", "Dibujar tabla"), ("cs-CZ", "Kreslit tabulku"), ("pl-PL", "Rysuj tabelę"), ("pt-PT", "Desenhar tabela"), ("pt-BR", "Desenhar tabela"), ("ru-RU", "Рисовать таблицу"));
      L.RegSTR("Line height", ("en-US", "Line height:"), ("ko-KR", "줄 높이:"), ("ja-JP", "行の高さ:"), ("zh-CN", "行高:"), ("zh-TW", "行高:"), ("fr-FR", "Hauteur de ligne :"), ("de-DE", "Zeilenhöhe:"), ("it-IT", "Altezza riga:"), ("es-ES", "Altura de línea:"), ("cs-CZ", "Výška řádku:"), ("pl-PL", "Wysokość wiersza:"), ("pt-PT", "Altura da linha:"), ("pt-BR", "Altura da linha:"), ("ru-RU", "Высота строки:"));
      L.RegSTR("Cell margin", ("en-US", "Cell margin:"), ("ko-KR", "칸 여백:"), ("ja-JP", "セルの余白:"), ("zh-CN", "单元格边距:"), ("zh-TW", "儲存格邊界:"), ("fr-FR", "Marge de cellule :"), ("de-DE", "Zellenrand:"), ("it-IT", "Margine cella:"), ("es-ES", "Margen de celda:"), ("cs-CZ", "Okraj buňky:"), ("pl-PL", "Margines komórki:"), ("pt-PT", "Margem da célula:"), ("pt-BR", "Margem da célula:"), ("ru-RU", "Поле ячейки:"));
      L.RegSTR("Strip tip", ("en-US", "Click a column to turn it on or off. Drag it to change the order."), ("ko-KR", "칸 이름을 누르면 켜고 끄고, 옆으로 끌면 차례가 바뀝니다."), ("ja-JP", "列をクリックしてオン/オフを切り替え、ドラッグして順序を変更します。"), ("zh-CN", "单击列可开启或关闭,拖动可更改顺序。"), ("zh-TW", "按一下欄位可開啟或關閉,拖曳可變更順序。"), ("fr-FR", "Cliquez sur une colonne pour l'activer ou la désactiver. Faites-la glisser pour changer l'ordre."), ("de-DE", "Spalte anklicken zum Ein- oder Ausschalten. Ziehen, um die Reihenfolge zu ändern."), ("it-IT", "Fare clic su una colonna per attivarla o disattivarla. Trascinarla per cambiare l'ordine."), ("es-ES", "Haga clic en una columna para activarla o desactivarla. Arrástrela para cambiar el orden."), ("cs-CZ", "Kliknutím na sloupec jej zapnete nebo vypnete. Přetažením změníte pořadí."), ("pl-PL", "Kliknij kolumnę, aby ją włączyć lub wyłączyć. Przeciągnij, aby zmienić kolejność."), ("pt-PT", "Clique numa coluna para a ativar ou desativar. Arraste-a para alterar a ordem."), ("pt-BR", "Clique numa coluna para a ativar ou desativar. Arraste-a para alterar a ordem."), ("ru-RU", "Щёлкните столбец, чтобы включить или отключить его. Перетащите, чтобы изменить порядок."));
      L.RegSTR("Set base pt", ("en-US", "Set base pt"), ("ko-KR", "기준점 설정"), ("ja-JP", "基点を設定"), ("zh-CN", "设置基点"), ("zh-TW", "設定基點"), ("fr-FR", "Définir le point de base"), ("de-DE", "Basispunkt setzen"), ("it-IT", "Imposta punto base"), ("es-ES", "Definir punto base"), ("cs-CZ", "Nastavit základní bod"), ("pl-PL", "Ustaw punkt bazowy"), ("pt-PT", "Definir ponto base"), ("pt-BR", "Definir ponto base"), ("ru-RU", "Задать базовую точку"));
      L.RegSTR("Pick base", ("en-US", "Pick the top-left point of the table."), ("ko-KR", "테이블의 좌측 상단 기준점을 입력하세요."), ("ja-JP", "表の左上の点を指定します。"), ("zh-CN", "拾取表格的左上角点。"), ("zh-TW", "選取表格的左上角點。"), ("fr-FR", "Choisissez le point supérieur gauche du tableau."), ("de-DE", "Punkt oben links der Tabelle wählen."), ("it-IT", "Selezionare il punto in alto a sinistra della tabella."), ("es-ES", "Seleccione el punto superior izquierdo de la tabla."), ("cs-CZ", "Zvolte levý horní bod tabulky."), ("pl-PL", "Wskaż lewy górny punkt tabeli."), ("pt-PT", "Escolha o ponto superior esquerdo da tabela."), ("pt-BR", "Escolha o ponto superior esquerdo da tabela."), ("ru-RU", "Укажите верхнюю левую точку таблицы."));
      L.RegSTR("Update", ("en-US", "Update view"), ("ko-KR", "뷰 재설정"), ("ja-JP", "ビューを更新"), ("zh-CN", "更新视图"), ("zh-TW", "更新視圖"), ("fr-FR", "Actualiser la vue"), ("de-DE", "Ansicht aktualisieren"), ("it-IT", "Aggiorna vista"), ("es-ES", "Actualizar vista"), ("cs-CZ", "Aktualizovat pohled"), ("pl-PL", "Odśwież widok"), ("pt-PT", "Atualizar vista"), ("pt-BR", "Atualizar vista"), ("ru-RU", "Обновить вид"));

      L.RegSTR("Num", ("en-US", "Num"), ("ko-KR", "순번"), ("ja-JP", "番号"), ("zh-CN", "编号"), ("zh-TW", "編號"), ("fr-FR", "N°"), ("de-DE", "Nr."), ("it-IT", "N."), ("es-ES", "N.º"), ("cs-CZ", "Č."), ("pl-PL", "Nr"), ("pt-PT", "N.º"), ("pt-BR", "N.º"), ("ru-RU", "№"));
      L.RegSTR("Name", ("en-US", "Name"), ("ko-KR", "이름"), ("ja-JP", "名前"), ("zh-CN", "名称"), ("zh-TW", "名稱"), ("fr-FR", "Nom"), ("de-DE", "Name"), ("it-IT", "Nome"), ("es-ES", "Nombre"), ("cs-CZ", "Název"), ("pl-PL", "Nazwa"), ("pt-PT", "Nome"), ("pt-BR", "Nome"), ("ru-RU", "Имя"));
      L.RegSTR("Layer", ("en-US", "Layer"), ("ko-KR", "레이어"), ("ja-JP", "レイヤ"), ("zh-CN", "图层"), ("zh-TW", "圖層"), ("fr-FR", "Calque"), ("de-DE", "Ebene"), ("it-IT", "Livello"), ("es-ES", "Capa"), ("cs-CZ", "Hladina"), ("pl-PL", "Warstwa"), ("pt-PT", "Camada"), ("pt-BR", "Camada"), ("ru-RU", "Слой"));
      L.RegSTR("Material", ("en-US", "Material"), ("ko-KR", "재질"), ("ja-JP", "マテリアル"), ("zh-CN", "材质"), ("zh-TW", "材質"), ("fr-FR", "Matériau"), ("de-DE", "Material"), ("it-IT", "Materiale"), ("es-ES", "Material"), ("cs-CZ", "Materiál"), ("pl-PL", "Materiał"), ("pt-PT", "Material"), ("pt-BR", "Material"), ("ru-RU", "Материал"));
      L.RegSTR("Color", ("en-US", "Color"), ("ko-KR", "색상"), ("ja-JP", "色"), ("zh-CN", "颜色"), ("zh-TW", "顏色"), ("fr-FR", "Couleur"), ("de-DE", "Farbe"), ("it-IT", "Colore"), ("es-ES", "Color"), ("cs-CZ", "Barva"), ("pl-PL", "Kolor"), ("pt-PT", "Cor"), ("pt-BR", "Cor"), ("ru-RU", "Цвет"));
      L.RegSTR("Density", ("en-US", "Density"), ("ko-KR", "비중"), ("ja-JP", "密度"), ("zh-CN", "密度"), ("zh-TW", "密度"), ("fr-FR", "Densité"), ("de-DE", "Dichte"), ("it-IT", "Densità"), ("es-ES", "Densidad"), ("cs-CZ", "Hustota"), ("pl-PL", "Gęstość"), ("pt-PT", "Densidade"), ("pt-BR", "Densidade"), ("ru-RU", "Плотность"));
      L.RegSTR("Weight", ("en-US", "Weight"), ("ko-KR", "무게"), ("ja-JP", "重量"), ("zh-CN", "重量"), ("zh-TW", "重量"), ("fr-FR", "Poids"), ("de-DE", "Gewicht"), ("it-IT", "Peso"), ("es-ES", "Peso"), ("cs-CZ", "Hmotnost"), ("pl-PL", "Waga"), ("pt-PT", "Peso"), ("pt-BR", "Peso"), ("ru-RU", "Вес"));
      L.RegSTR("Note", ("en-US", "Note"), ("ko-KR", "비고"), ("ja-JP", "備考"), ("zh-CN", "备注"), ("zh-TW", "備註"), ("fr-FR", "Remarque"), ("de-DE", "Hinweis"), ("it-IT", "Nota"), ("es-ES", "Nota"), ("cs-CZ", "Poznámka"), ("pl-PL", "Uwagi"), ("pt-PT", "Nota"), ("pt-BR", "Nota"), ("ru-RU", "Примечание"));
      L.RegSTR("No name", ("en-US", "No name"), ("ko-KR", "이름없음"), ("ja-JP", "名前なし"), ("zh-CN", "无名称"), ("zh-TW", "無名稱"), ("fr-FR", "Sans nom"), ("de-DE", "Kein Name"), ("it-IT", "Senza nome"), ("es-ES", "Sin nombre"), ("cs-CZ", "Bez názvu"), ("pl-PL", "Bez nazwy"), ("pt-PT", "Sem nome"), ("pt-BR", "Sem nome"), ("ru-RU", "Без имени"));
      L.RegSTR("Not assigned", ("en-US", "Not assigned"), ("ko-KR", "미지정"), ("ja-JP", "未割り当て"), ("zh-CN", "未指定"), ("zh-TW", "未指定"), ("fr-FR", "Non attribué"), ("de-DE", "Nicht zugewiesen"), ("it-IT", "Non assegnato"), ("es-ES", "No asignado"), ("cs-CZ", "Nepřiřazeno"), ("pl-PL", "Nieprzypisano"), ("pt-PT", "Não atribuído"), ("pt-BR", "Não atribuído"), ("ru-RU", "Не назначено"));
      L.RegSTR("Varies", ("en-US", "Varies"), ("ko-KR", "혼합"), ("ja-JP", "混在"), ("zh-CN", "混合"), ("zh-TW", "混合"), ("fr-FR", "Variable"), ("de-DE", "Verschieden"), ("it-IT", "Vario"), ("es-ES", "Varía"), ("cs-CZ", "Různé"), ("pl-PL", "Różne"), ("pt-PT", "Variado"), ("pt-BR", "Variado"), ("ru-RU", "Разное"));
    }

    /// <summary>
    /// Built anew on each access, so reads and writes always point at the same galvaVex.ini in the
    /// galvaVex directory.
    /// </summary>
    static string IniPath { get { return Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini"); } }

    static NumericStepper Spin(double f_value, int n_digits) {
      // Every stepper steps by 1 and shares one width so the two columns of the layout line up.
      return new NumericStepper { DecimalPlaces = n_digits, Increment = 1, Value = f_value, Width = 95 };
    }
    /// <summary>
    /// Returns the value only if it is a valid index into a list of n_count items, otherwise 0.
    /// With n_count 3, a stored 2 stays 2, while 3 or -1 become 0.
    /// </summary>
    static int Clamp(int n_value, int n_count) { return n_value >= 0 && n_value < n_count ? n_value : 0; }

    void Fill() {
      _kind.Items.Add("Circle   ");
      _kind.Items.Add("Rectangle");

      // The two spaces pad the button text only; Sorting reads the plain names from the arrays, so
      // the padding never reaches the recipe.
      foreach (string s in _canPick ? SORTS_WITH_PICK : SORTS) _sort.Items.Add(s + "  ");

      _spread.Items.Add("4  ");
      _spread.Items.Add("2  ");
      _spread.Items.Add("1  ");

      _numbering.Items.Add("1,2,3,...");
      _numbering.Items.Add("a,b,c,...");
      _numbering.Items.Add("A,B,C,...");

      List<string> faces = new List<string>();
      // Several installed fonts can share a quartet name, so each name is added once; a null
      // quartet is skipped.
      foreach (FontQuartet quartet in Font.InstalledFontsAsQuartets()) {
        if (quartet != null && !faces.Contains(quartet.QuartetName)) faces.Add(quartet.QuartetName);
      }
      faces.Sort();
      string s_path = IniPath;
      foreach (string face in faces) {
        _font.Items.Add(face);
        _tableFont.Items.Add(face);
      }
      // IndexOf gives -1 when the stored face is not installed, and Math.Max turns that into 0,
      // the first name in alphabetical order.
      _font.SelectedIndex = Math.Max(0, faces.IndexOf(UTL.GetSetting(s_path, SECTION, "fontname", "Arial")));
      _tableFont.SelectedIndex = Math.Max(0, faces.IndexOf(UTL.GetSetting(s_path, SECTION, "tablefontname", "Arial")));

      foreach (string s in WEIGHTS) _fontWeight.Items.Add(s);
      // The default 3 selects "Normal" in WEIGHTS.
      _fontWeight.SelectedIndex = Clamp(UTL.GetSetting(s_path, SECTION, "fontstyle", 3), WEIGHTS.Length);
    }

    void Listen() {
      // Every stepper, for the callouts and for the table, triggers a full preview rebuild on each
      // value change.
      foreach (NumericStepper stepper in new[] { _wide, _high, _offset, _textHeight, _guideSpace, _distance, _maxStep, _angle, _angleRange, _planeAngle, _planeShift, _tableText, _lineHeight, _cellMargin }) {
        stepper.ValueChanged += (sender, e) => Refresh();
      }
      // Type and sort also change which controls are enabled, so Sync runs before the rebuild.
      _kind.SelectedIndexChanged += (sender, e) => { Sync(); Refresh(); };
      _sort.SelectedIndexChanged += (sender, e) => { Sync(); Refresh(); };
      _spread.SelectedIndexChanged += (sender, e) => Refresh();
      _numbering.SelectedIndexChanged += (sender, e) => Refresh();
      _font.SelectedIndexChanged += (sender, e) => Refresh();
      _fontWeight.SelectedIndexChanged += (sender, e) => Refresh();
      _tableFont.SelectedIndexChanged += (sender, e) => Refresh();
      _showGuide.CheckedChanged += (sender, e) => Refresh();
      _showPlane.CheckedChanged += (sender, e) => Refresh();
      _reverse.CheckedChanged += (sender, e) => Refresh();
      _endPoint.CheckedChanged += (sender, e) => Refresh();
      _drawTable.CheckedChanged += (sender, e) => Refresh();
      // Called once here so captions and enabled states match the values loaded in the constructor
      // before the window is built.
      Sync();
    }

    void Sync() {
      // Index 0 is the circle, which has a single size. For it the width caption reads "Diameter"
      // and the height stepper is disabled.
      bool b_circle = _kind.SelectedIndex == 0;
      _wideLabel.Text = b_circle ? L.STR("Diameter") : L.STR("Width");
      _high.Enabled = !b_circle;

      string s = Sorting();
      // Guide spacing is enabled only for the Spiral and Zigzag sorts.
      _guideSpace.Enabled = s == "Spiral" || s == "Zigzag";
    }

    string Sorting() {
      // The name comes from the same array Fill used, so it matches the button order; Clamp maps
      // no selection (-1) to the first sort, "X".
      string[] a = _canPick ? SORTS_WITH_PICK : SORTS;
      return a[Clamp(_sort.SelectedIndex, a.Length)];
    }

    // Callout, sort, search and table, each under its own header.
    Control Layout() {
      // Lets the user pick the table's top-left corner in a viewport; OnBase handles the click.
      Button orient = new Button { Text = L.STR("Set base pt"), Width = 90 };
      orient.Click += OnBase;
      _update.Text = L.STR("Update");
      // Update view simply reruns Refresh. The layout plane is read from the active view on each
      // refresh, and a change of view fires no control event.
      _update.Click += (sender, e) => Refresh();

      // The strip gets the loaded order and flags, plus a callback that turns a column into its
      // localized title.
      _strip = new CalloutColumnStrip(_columns, _used, column => PartsTable.Title(L, column)) { ToolTip = L.STR("Strip tip") };
      // Each edit copies the strip's order and flags back into the fields that Table and Remember
      // read, then redraws.
      _strip.Changed += (sender, e) => {
        _columns = _strip.Order;
        _used = _strip.Used;
        Refresh();
      };
      // The panel's 12-pixel left padding matches the indent of the Pair rows, so the strip lines
      // up under the table header.
      _heads.Content = _strip;

      // Head starts each part and Pair adds indented rows of up to two caption and control pairs.
      TableLayout table = new TableLayout {
        Spacing = new Size(5, 4),
        Rows = {
          Head(L.STR("Callout"), null, null),

          Pair(L.STR("Type"), _kind, L.STR("Add end pt"), _endPoint),
          Pair(_wideLabel, _wide, L.STR("Font"), _font),
          Pair(L.STR("Height"), _high, L.STR("Font size"), _textHeight),
          Pair(L.STR("Offset"), _offset, L.STR("Style"), _fontWeight),

          Head(L.STR("Sort"), L.STR("Show guide"), _showGuide, L.STR("Show plane"), _showPlane),
          Pair(L.STR("Type"), _sort, L.STR("Reverse"), _reverse),
          Pair(L.STR("Guide space"), _guideSpace, L.STR("Text type"), _numbering),
          Pair(L.STR("Plane angle"), _planeAngle, L.STR("Plane shift"), _planeShift),

          Head(L.STR("Search"), null, null),
          Pair(L.STR("Direction"), _spread, null, null),
          Pair(L.STR("Distance"), _distance, L.STR("Max step"), _maxStep),
          Pair(L.STR("Angle"), _angle, L.STR("Angle range"), _angleRange),

          Head(L.STR("Table"), L.STR("Draw table"), _drawTable, null, null, orient),
          new TableRow { Cells = { _heads } },
          Pair(L.STR("Font size"), _tableText, L.STR("Font"), _tableFont),
          Pair(L.STR("Line height"), _lineHeight, L.STR("Cell margin"), _cellMargin),
        },
      };

      return table;
    }

    // A group header with any controls the part carries to its right.
    TableRow Head(string s_title, string s_first, Control first, string s_second = null, Control second = null, Control third = null, Control fourth = null) {
      // The title is bold so it stands out from the captions of the Pair rows beneath it.
      TableRow row = new TableRow { Cells = { new Label { Text = s_title, Font = new Eto.Drawing.Font(SystemFont.Bold) } } };
      if (s_first != null) { row.Cells.Add(new Label { Text = s_first }); row.Cells.Add(first); }
      // In an Eto TableLayout a null cell takes the spare width, pushing the cells after it to the
      // right.
      row.Cells.Add(null);
      if (s_second != null) { row.Cells.Add(new Label { Text = s_second }); row.Cells.Add(second); row.Cells.Add(null); }
      // Only the table header passes a third control, the base point button.
      if (third != null) row.Cells.Add(third);
      if (fourth != null) row.Cells.Add(fourth);

      // Space above each header sets the parts apart.
      return new TableRow { Cells = { new TableLayout { Padding = new Padding(0, 10, 0, third != null ? 2 : 0), Spacing = new Size(5, 5), Rows = { row } } } };
    }

    /// <summary>
    /// Overload for a plain caption string; it wraps the text in a fixed-width Caption and
    /// forwards.
    /// </summary>
    TableRow Pair(string s_left, Control left, string s_right, Control right) {
      return Pair(Caption(s_left), left, s_right, right);
    }

    // Captions share one width so the controls all start at the same column.
    const int LABEL_WIDTH = 80;
    static Label Caption(string s_text) {
      return new Label { Text = s_text, Width = LABEL_WIDTH, TextAlignment = TextAlignment.Right };
    }

    /// <summary>
    /// Takes a Label so that a caption whose text changes, like _wideLabel, can be passed in as it
    /// is.
    /// </summary>
    TableRow Pair(Label left_label, Control left, string s_right, Control right) {
      TableRow row = new TableRow {
        Cells = { left_label, left, null },
      };
      // With a null right caption the row holds a single pair, as in the Direction row.
      if (s_right != null) { row.Cells.Add(Caption(s_right)); row.Cells.Add(right); }
      // Indents the part so it reads as nested under its header.
      return new TableRow { Cells = { new TableLayout { Padding = new Padding(12, 0, 0, 0), Spacing = new Size(5, 3), Rows = { row } } } };
    }

    /// <summary>
    /// Puts the Update view button before the dialog's own buttons.
    /// </summary>
    protected override IEnumerable<Button> ButtonsBefore() { yield return _update; }

    // Picks the top-left point of the table.
    void OnBase(object sender, EventArgs e) {
      // Any result other than Success, such as the user pressing Escape, leaves the table where it
      // was.
      if (RhinoGet.GetPoint(L.STR("Pick base"), false, out Point3d pt) != Rhino.Commands.Result.Success) return;
      _tableAt = pt;
      Refresh();
    }

    /// <summary>
    /// Snapshots every control into a CalloutRecipe. Refresh builds it anew each time, so the plan
    /// always reflects the current controls.
    /// </summary>
    CalloutRecipe Recipe() {
      return new CalloutRecipe {
        Width = _wide.Value,
        Height = _high.Value,
        Offset = _offset.Value,
        TextHeight = _textHeight.Value,
        GuideSpace = _guideSpace.Value,
        Distance = _distance.Value,
        MaxStep = (int)_maxStep.Value,
        Angle = _angle.Value,
        AngleRange = _angleRange.Value,
        PlaneAngle = _planeAngle.Value,
        PlaneShift = _planeShift.Value,
        Kind = _kind.SelectedIndex,
        Spread = _spread.SelectedIndex,
        Sort = Sorting(),
        Numbering = _numbering.SelectedIndex,
        Reverse = _reverse.Checked.GetValueOrDefault(),
      };
    }

    /// <summary>
    /// Parallel inputs to CalloutPlan.Build; Weigh also walks the ids to find each object's weight.
    /// </summary>
    readonly List<Mesh> _meshes;
    readonly List<Guid> _ids;
    /// <summary>
    /// True when the callouts go on a layout page; this changes the reference plane in Facing and
    /// the mark size in Mark.
    /// </summary>
    readonly bool _onLayout;
    readonly bool _canPick;

    /// <summary>
    /// Created in the constructor from remembered values, so they are not initialized here.
    /// </summary>
    readonly NumericStepper _wide, _high, _offset, _textHeight, _guideSpace, _distance, _maxStep, _angle, _angleRange, _planeAngle, _planeShift;
    readonly NumericStepper _tableText, _lineHeight, _cellMargin;
    readonly RadioButtonList _kind = new RadioButtonList { Orientation = Orientation.Horizontal };
    readonly RadioButtonList _sort = new RadioButtonList { Orientation = Orientation.Horizontal };
    readonly RadioButtonList _spread = new RadioButtonList { Orientation = Orientation.Horizontal };
    readonly DropDown _numbering = new DropDown { Width = 100 };
    readonly ComboBox _font = new ComboBox { Width = 130 }, _fontWeight = new ComboBox { Width = 100 };
    readonly ComboBox _tableFont = new ComboBox { Width = 130 };
    readonly CheckBox _showGuide = new CheckBox(), _showPlane = new CheckBox(), _endPoint = new CheckBox(), _drawTable = new CheckBox();
    readonly CheckBox _reverse = new CheckBox();
    /// <summary>
    /// World position of the guide's arrowhead from the last Mark, or Unset when no guide is shown;
    /// ArrowClick reads it.
    /// </summary>
    Point3d _tip = Point3d.Unset;
    readonly ArrowClick _arrowClick;
    readonly Label _wideLabel = new Label { Width = 80, TextAlignment = TextAlignment.Right };
    readonly Panel _heads = new Panel { Padding = new Padding(12, 0, 0, 0) };
    readonly Button _update = new Button { Width = 90 };

    // The table's column order and the on/off state of each column, as the strip edits them.
    CalloutColumnStrip _strip;
    /// <summary>
    /// Replaced in the constructor by the order loaded from the ini file.
    /// </summary>
    List<PartsColumn> _columns = new List<PartsColumn>(PartsTable.ALL);
    /// <summary>
    /// Position i says whether _columns[i] is shown; it is replaced together with _columns whenever
    /// the strip changes.
    /// </summary>
    List<bool> _used;

    /// <summary>
    /// Top-left corner of the table, set in the constructor from the meshes' box and moved by
    /// OnBase.
    /// </summary>
    Point3d _tableAt = Point3d.Unset;
    /// <summary>
    /// Weight text per spot, rebuilt by Weigh in the same order as plan.Spots.
    /// </summary>
    readonly List<string> _weights = new List<string>();
    /// <summary>
    /// Weight text per object id, filled once and reused across refreshes.
    /// </summary>
    readonly Dictionary<Guid, string> _byMesh = new Dictionary<Guid, string>();
    /// <summary>
    /// Ids of every object the preview added to the document, so Clear can delete exactly those.
    /// </summary>
    readonly List<Guid> _drawn = new List<Guid>();
    /// <summary>
    /// _weighed marks that _byMesh has been filled; _busy keeps Refresh from running again while it
    /// is already running.
    /// </summary>
    bool _weighed, _busy;
    /// <summary>
    /// One conduit is shared by all refreshes; Mark rewrites its curve list and the next redraw
    /// paints it.
    /// </summary>
    readonly Guides _guides = new Guides();

    // Draws the sort guide and the plane axes as an overlay.
    class Guides : DisplayConduit {
      // The curves are included so the view does not clip them.
      protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e) {
        base.CalculateBoundingBox(e);
        // A loose box (false) is enough to keep the curves from being clipped and is quicker than
        // an exact one.
        foreach (Tuple<Curve, Color> item in Curves) e.IncludeBoundingBox(item.Item1.GetBoundingBox(false));
      }

      protected override void DrawOverlay(DrawEventArgs e) {
        // Each curve is drawn in its own color, two pixels thick, over the scene.
        foreach (Tuple<Curve, Color> item in Curves) e.Display.DrawCurve(item.Item1, item.Item2, 2);
      }

      /// <summary>
      /// Pairs of curve and color; Mark clears and refills it on each refresh.
      /// </summary>
      public readonly List<Tuple<Curve, Color>> Curves = new List<Tuple<Curve, Color>>();
    }

    // A left click on the guide's arrowhead reverses the sort.
    class ArrowClick : MouseCallback {
      public ArrowClick(AddCalloutsDialog owner) { _owner = owner; }

      protected override void OnMouseDown(MouseCallbackEventArgs e) {
        // Only a left click inside a view counts; other buttons pass through untouched.
        if (e.MouseButton != MouseButton.Left || e.View == null) return;
        // There is nothing to hit when no guide was drawn or the guide is hidden.
        if (!_owner._tip.IsValid || !_owner._showGuide.Checked.GetValueOrDefault()) return;

        // The tip is projected into the viewport's client pixels, so the hit test works in screen
        // space whatever the zoom.
        Point2d at = e.View.ActiveViewport.WorldToClient(_owner._tip);
        double f_dx = at.X - e.ViewportPoint.X, f_dy = at.Y - e.ViewportPoint.Y;

        const double PICK_PIXELS = 12;
        // Compares squared distances to avoid a square root. A click 8 pixels across and 9 down
        // gives 64 + 81 = 145, just over 144, so it is ignored.
        if (f_dx * f_dx + f_dy * f_dy > PICK_PIXELS * PICK_PIXELS) return;

        // Cancelling keeps Rhino from handling the same click any further.
        e.Cancel = true;
        // Toggling the check box fires its CheckedChanged handler, which rebuilds the preview in
        // the reversed order.
        _owner._reverse.Checked = !_owner._reverse.Checked.GetValueOrDefault();
      }

      readonly AddCalloutsDialog _owner;
    }

    /// <summary>
    /// Settings are saved before returning. The preview objects stay in the document as the result,
    /// and the return is true only when at least one object was drawn.
    /// </summary>
    protected override bool Accepted() {
      Remember();
      return _drawn.Count > 0;
    }

    // Undoes whatever the preview put into the document, since a cancelled box should leave nothing behind.
    protected override bool Cancelled() {
      // Uses the active document, because the dialog does not keep the one passed to the
      // constructor.
      RhinoDoc doc = RhinoDoc.ActiveDoc;
      if (doc != null) Clear(doc);
      Remember();
      return false;
    }

    /// <summary>
    /// Turns off the overlay and the mouse callback so they stop acting once the dialog is gone,
    /// then redraws to wipe the guides off the screen.
    /// </summary>
    protected override void OnClosed(EventArgs e) {
      _guides.Enabled = false;
      _arrowClick.Enabled = false;
      RhinoDoc doc = RhinoDoc.ActiveDoc;
      if (doc != null) doc.Views.Redraw();
      base.OnClosed(e);
    }

    /// <summary>
    /// Writes every control back under the same keys the constructor reads, so the next dialog
    /// opens as this one closed.
    /// </summary>
    void Remember() {
      string s = IniPath;
      UTL.SaveSetting(s, SECTION, "width", _wide.Value);
      UTL.SaveSetting(s, SECTION, "height", _high.Value);
      UTL.SaveSetting(s, SECTION, "offset", _offset.Value);
      UTL.SaveSetting(s, SECTION, "fontsize", _textHeight.Value);
      UTL.SaveSetting(s, SECTION, "guidespace", _guideSpace.Value);
      UTL.SaveSetting(s, SECTION, "distance", _distance.Value);
      UTL.SaveSetting(s, SECTION, "maxstep", _maxStep.Value);
      UTL.SaveSetting(s, SECTION, "angle", _angle.Value);
      UTL.SaveSetting(s, SECTION, "anglerange", _angleRange.Value);
      UTL.SaveSetting(s, SECTION, "planeangle", _planeAngle.Value);
      UTL.SaveSetting(s, SECTION, "shift", _planeShift.Value);
      UTL.SaveSetting(s, SECTION, "tablefontsize", _tableText.Value);
      UTL.SaveSetting(s, SECTION, "lineheight", _lineHeight.Value);
      UTL.SaveSetting(s, SECTION, "cellmargin", _cellMargin.Value);
      UTL.SaveSetting(s, SECTION, "callouttype", _kind.SelectedIndex);
      UTL.SaveSetting(s, SECTION, "direction", _spread.SelectedIndex);
      UTL.SaveSetting(s, SECTION, "texttype", _numbering.SelectedIndex);
      // The key follows _canPick, matching the constructor, because the two sort lists index
      // differently.
      UTL.SaveSetting(s, SECTION, _canPick ? "sorttype_pick" : "sorttype_nopick", _sort.SelectedIndex);
      UTL.SaveSetting(s, SECTION, "showguide", _showGuide.Checked.GetValueOrDefault());
      UTL.SaveSetting(s, SECTION, "showplane", _showPlane.Checked.GetValueOrDefault());
      UTL.SaveSetting(s, SECTION, "addendpt", _endPoint.Checked.GetValueOrDefault());
      UTL.SaveSetting(s, SECTION, "reversesort", _reverse.Checked.GetValueOrDefault());
      UTL.SaveSetting(s, SECTION, "drawtable", _drawTable.Checked.GetValueOrDefault());
      UTL.SaveSetting(s, SECTION, "fontstyle", _fontWeight.SelectedIndex);
      // Fonts are stored by name rather than by index because the installed font list can change
      // between sessions.
      UTL.SaveSetting(s, SECTION, "fontname", _font.Items[Math.Max(0, _font.SelectedIndex)].Text);
      UTL.SaveSetting(s, SECTION, "tablefontname", _tableFont.Items[Math.Max(0, _tableFont.SelectedIndex)].Text);

      // Names rather than the enum's numbers, so inserting a column further up cannot turn this into a
      // different set of switches.
      List<string> a_names = new List<string>(_columns.Count), a_used = new List<string>(_columns.Count);
      for (int i = 0; i < _columns.Count; i++) {
        a_names.Add(_columns[i].ToString());
        // A column past the end of _used is saved as off.
        a_used.Add((i < _used.Count && _used[i]).ToString());
      }
      // Stored as comma lists, for example "Num,Name" and "True,False", which Columns and Flags
      // parse back.
      UTL.SaveSetting(s, SECTION, "tablecolumns", string.Join(",", a_names));
      UTL.SaveSetting(s, SECTION, "tableused", string.Join(",", a_used));
    }

    // Removes the previous preview and draws the callouts, the table and the guides again.
    void Refresh() {
      // A call made while a refresh is already in progress returns without doing anything.
      if (_busy) return;
      RhinoDoc doc = RhinoDoc.ActiveDoc;
      if (doc == null) return;
      _busy = true;

      // Redraw is held back while the objects are replaced.
      doc.Views.RedrawEnabled = false;
      // The finally block turns redraw back on and clears _busy even when a step throws or returns
      // early.
      try {
        // Deletes the last preview first, so each refresh replaces what is in the document rather
        // than adding to it.
        Clear(doc);
        Plane panel = Facing(doc);
        // The document's absolute tolerance is passed on as the geometric tolerance for the plan.
        CalloutResult plan = CalloutPlan.Build(_meshes, _ids, panel, Recipe(), doc.ModelAbsoluteTolerance);
        // With no spots, the cleared document is left without callouts and no table is drawn.
        if (plan.Spots.Count == 0) return;

        Stamp(doc, plan);
        // The table is drawn after the stamps and only while its check box is on.
        if (_drawTable.Checked.GetValueOrDefault()) Table(doc, plan);
        // Mark runs last, once the plan is known to have spots, and hands the guide curves to the
        // conduit.
        Mark(plan);
      } finally {
        doc.Views.RedrawEnabled = true;
        doc.Views.Redraw();
        _busy = false;
      }
    }

    /// <summary>
    /// Returns the plane the callouts are laid out on. A layout uses the construction plane and a
    /// model view uses the camera frame. World XY is used when there is no active view or no camera
    /// frame.
    /// </summary>
    Plane Facing(RhinoDoc doc) {
      RhinoView view = doc.Views.ActiveView;
      if (view == null) return Plane.WorldXY;
      if (_onLayout) return view.ActiveViewport.ConstructionPlane();

      Plane frame;
      return view.ActiveViewport.GetCameraFrame(out frame) ? frame : Plane.WorldXY;
    }

    // ---- document ----

    void Clear(RhinoDoc doc) {
      // The second argument to Delete asks for quiet mode, so the deletion runs without prompts.
      foreach (Guid id in _drawn) doc.Objects.Delete(id, true);
      _drawn.Clear();
    }

    // One group of badge, leader, number and optional end point per spot.
    void Stamp(RhinoDoc doc, CalloutResult plan) {
      // Indices 6 to 8 (Bold, Ultrabold, Heavy) ask for the bold face of the quartet. Lighter
      // weights, Semibold included, get the regular face, and italic is never requested.
      Font weight = Font.FromQuartetProperties(_font.Items[Math.Max(0, _font.SelectedIndex)].Text, _fontWeight.SelectedIndex >= 6, false);

      // Every number starts from the document's current dimension style before its own height,
      // alignment and font are set.
      DimensionStyle style = doc.DimStyles.Current;
      foreach (CalloutSpot spot in plan.Spots) {
        // A fresh group per spot lets the user select all parts of one callout at once.
        int group = doc.Groups.Add();
        Keep(doc, group, doc.Objects.AddCurve(spot.Badge));
        Keep(doc, group, doc.Objects.AddLine(spot.Leader));

        // Middle and centre, so the number sits in the middle of the circle or the rectangle rather
        // than on its baseline.
        TextEntity number = TextEntity.Create(spot.Text, spot.Frame, style, false, 0, 0);
        if (number != null) {
          number.TextHeight = _textHeight.Value;
          number.TextHorizontalAlignment = TextHorizontalAlignment.Center;
          number.TextVerticalAlignment = TextVerticalAlignment.Middle;
          if (weight != null) number.Font = weight;
          Keep(doc, group, doc.Objects.AddText(number));
        }

        // The anchor point is added only when "Add end pt" is checked.
        if (_endPoint.Checked.GetValueOrDefault()) Keep(doc, group, doc.Objects.AddPoint(spot.Anchor));
      }
    }

    /// <summary>
    /// Skips an empty id, which an Add call returns when nothing was added. Every other id joins
    /// the group and is recorded so Clear can delete it.
    /// </summary>
    void Keep(RhinoDoc doc, int n_group, Guid id) {
      if (id == Guid.Empty) return;
      doc.Groups.AddToGroup(n_group, id);
      _drawn.Add(id);
    }

    void Table(RhinoDoc doc, CalloutResult plan) {
      // Weigh must run first, because PartsTable.Values reads the weight strings from _weights.
      Weigh(doc, plan);

      // Only what is switched on, and in the order the strip holds.
      List<PartsColumn> shown = new List<PartsColumn>();
      List<string> titles = new List<string>();
      List<List<string>> values = new List<List<string>>();
      for (int i = 0; i < _columns.Count; i++) {
        // When the flag list is shorter than the column list, the missing flags count as off.
        if (i >= _used.Count || !_used[i]) continue;
        shown.Add(_columns[i]);
        titles.Add(PartsTable.Title(L, _columns[i]));
        values.Add(PartsTable.Values(doc, L, _columns[i], plan.Spots, _weights));
      }
      // With every column switched off, no table is drawn.
      if (shown.Count == 0) return;

      // The table's object ids join _drawn so the next Clear removes them too; unlike the
      // callouts, they are not grouped.
      _drawn.AddRange(PartsTable.Draw(doc, _tableAt, shown, titles, values, _tableFont.Items[Math.Max(0, _tableFont.SelectedIndex)].Text, _tableText.Value, _lineHeight.Value, _cellMargin.Value));
    }

    void Weigh(RhinoDoc doc, CalloutResult plan) {
      // Weights are worked out once, on the first refresh that draws the table. Later refreshes
      // reuse the stored weights instead of weighing every mesh again.
      if (!_weighed) {
        // The digit count comes from the document's tolerance and is used for every weight string.
        int n_digits = ToleranceDigits.Of(doc);

        // Per mesh, so each spot gets the weight of the mesh its id names.
        foreach (Guid id in _ids) {
          // ContainsKey keeps an id that appears twice from being weighed or added again.
          if (!_byMesh.ContainsKey(id)) _byMesh.Add(id, PartsTable.WeightOf(doc, doc.Objects.FindId(id), L, n_digits));
        }
        _weighed = true;
      }

      _weights.Clear();
      // A spot whose id has no weighed mesh gets "-". The list is rebuilt on every call, so it stays
      // index-aligned with plan.Spots.
      foreach (CalloutSpot spot in plan.Spots) _weights.Add(_byMesh.TryGetValue(spot.Id, out string s_value) ? s_value : "-");
    }

    // The guide and the plane axes, each with an arrowhead. Only the guide's arrowhead answers a click.
    void Mark(CalloutResult plan) {
      // The old curves and tip are dropped first, so a refresh that returns early below leaves no
      // stale guide or clickable tip behind.
      _guides.Curves.Clear();
      _tip = Point3d.Unset;
      if (!plan.Top.IsValid) return;

      // The plan's reach sets the size of the axes and arrows. On a layout page it is replaced by
      // 80% of the shorter page side, so a 297 by 210 page gives 168.
      double f_reach = plan.Reach;
      RhinoPageView page = RhinoDoc.ActiveDoc?.Views.ActiveView as RhinoPageView;
      if (_onLayout && page != null) f_reach = Math.Min(page.PageWidth, page.PageHeight) * 0.8;
      // A zero or tiny reach would give marks too small to see, so nothing is drawn.
      if (f_reach <= RhinoMath.ZeroTolerance) return;
      // Arrowheads are 2% of the reach, so a reach of 500 gives barbs 10 units long.
      double f_size = f_reach * 0.02;
      Plane marked = plan.Top;

      if (_showGuide.Checked.GetValueOrDefault() && plan.Guide != null) {
        _guides.Curves.Add(Tuple.Create((Curve)plan.Guide, Color.Cyan));
        // The guide's end point is kept so ArrowClick can find the arrowhead.
        _tip = plan.Guide.PointAtEnd;
        _guides.Curves.Add(Tuple.Create(Tip(plan.Guide.PointAtEnd, plan.Guide.TangentAtEnd, marked.ZAxis, f_size), Color.Cyan));
      }

      if (_showPlane.Checked.GetValueOrDefault()) {
        // Each axis line runs half the reach either side of the plane's origin and carries an
        // arrowhead at its positive end; X is red and Y is green.
        double f_half = f_reach * 0.5;
        foreach (Tuple<Vector3d, Color> axis in new[] { Tuple.Create(marked.XAxis, Color.Red), Tuple.Create(marked.YAxis, Color.Green) }) {
          Point3d tip = marked.Origin + axis.Item1 * f_half;
          _guides.Curves.Add(Tuple.Create((Curve)new LineCurve(marked.Origin - axis.Item1 * f_half, tip), axis.Item2));
          _guides.Curves.Add(Tuple.Create(Tip(tip, axis.Item1, marked.ZAxis, f_size), axis.Item2));
        }
      }
    }

    /// <summary>
    /// Builds an open V of two barbs that meet at end, drawn in the plane whose normal is given.
    /// </summary>
    static Curve Tip(Point3d end, Vector3d along, Vector3d normal, double f_size) {
      // Unitized so f_size alone sets the barb length; along is a struct parameter, so the
      // caller's vector is not changed.
      along.Unitize();
      Vector3d left = along, right = along;
      // Turning the direction 135 degrees each way about the normal makes both barbs point back
      // from the tip at 45 degrees to the line.
      left.Rotate(RhinoMath.ToRadians(135), normal);
      right.Rotate(RhinoMath.ToRadians(-135), normal);
      return new PolylineCurve(new[] { end + left * f_size, end, end + right * f_size });
    }

    // ---- remembered table layout ----

    // Unknown names are skipped rather than trusted, so a column that is renamed or withdrawn later
    // drops its own switch instead of sliding everything after it into the wrong position.
    static List<PartsColumn> Columns(string s_raw) {
      List<PartsColumn> result = new List<PartsColumn>();
      // Each entry is trimmed and parsed against the enum, and a repeat is dropped, so
      // "Name,Num,Name" gives Name and then Num.
      foreach (string s in (s_raw ?? "").Split(',')) {
        if (Enum.TryParse(s.Trim(), out PartsColumn column) && !result.Contains(column)) result.Add(column);
      }
      // Columns of the standard set that the ini lacks go at the end, after the stored order.
      foreach (PartsColumn column in PartsTable.ALL) {
        if (!result.Contains(column)) result.Add(column);
      }
      // Each column of PartsTable.ALL appears once in the result. For example, "Name,Num" gives
      // Name, Num, and then the rest of ALL in its own order.
      return result;
    }

    // Defaults to on so a dialog that opens with an older layout does not silently drop a column.
    static List<bool> Flags(string s_raw, int n_count) {
      List<bool> result = new List<bool>(n_count);
      string[] values = (s_raw ?? "").Split(',');
      for (int i = 0; i < n_count; i++) {
        // Position i takes the i-th stored value when it parses as a bool; anything missing or
        // unreadable becomes true. So "True,False" with n_count 4 gives true, false, true, true.
        result.Add(i < values.Length && bool.TryParse(values[i].Trim(), out bool value) ? value : true);
      }
      return result;
    }
  }
}
