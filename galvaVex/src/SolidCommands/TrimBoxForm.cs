/*
 * Shows a modeless Rhino window that controls one trim-box session. Open closes any window already
 * shown, reads the fill, colour and boundary settings from an ini file, builds a TrimBoxSession
 * from them and the given box and target ids, and keeps the new window in a static slot. The
 * constructor connects a handle helper, a mouse helper, style controls and three size steppers to
 * the session. Control changes are pushed into the session and followed by a redraw, and a mouse
 * drop pushes the box size back into the steppers. Closing unhooks the document event, writes the
 * settings back, ends the session and clears the slot.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using ZensaVan.Localization;
using ZensaVan.Utilities;
using Color = System.Drawing.Color;
using Size = Eto.Drawing.Size;

namespace galvaVex.SolidCommands
{
    // Modeless controls for an active TrimBoxSession.
    internal class TrimBoxForm : Form
    {
        /// <summary>
        /// Ini section under which the fill, fillcolor, boundary and showhandles keys are read and
        /// written.
        /// </summary>
        private const string SECTION = "trimbox";
        /// <summary>
        /// Form currently shown, or null. Open replaces it, and OnClosed clears it only while it
        /// still refers to the closing form.
        /// </summary>
        private static TrimBoxForm _open;

        private readonly Localizer L = Localizer.Create();
        private readonly TrimBoxSession _session;
        private readonly TrimBoxHandles _handles;
        private readonly TrimBoxMouse _mouse;
        private readonly CheckBox _fill;
        private readonly ColorPicker _color;
        private readonly CheckBox _boundary;
        private readonly CheckBox _showHandles;
        /// <summary>
        /// Indexed 0, 1, 2 for X, Y, Z, the same index passed to TrimFrame.Along and
        /// TrimBoxMath.Sized.
        /// </summary>
        private readonly NumericStepper[] _sizes = new NumericStepper[3];      // X Y Z
        /// <summary>
        /// True while Sizes writes the stepper values, so that Resize ignores those programmatic
        /// ValueChanged events instead of sending them back to the session.
        /// </summary>
        private bool _syncing;                                                 // a size refresh in progress
        /// <summary>
        /// True while OnPick is running. It blocks a second pick and Extract, and it keeps the
        /// mouse helper off.
        /// </summary>
        private bool _busy;                                                    // a pick in progress

        public static bool IsOpen => _open != null;

        /// <summary>
        /// Computed on every access as galvaVex.ini inside UTL.GalvaVexDirectory().
        /// </summary>
        private static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

        public static void Open(RhinoDoc doc, TrimFrame box, List<Guid> v_targets)
        {
            // Closing the previous form runs its OnClosed, which saves its settings and ends its
            // session before this form reads the ini.
            _open?.Close();
            string v_ini = IniPath;
            // Defaults apply when a key is missing: fill on, OrangeRed, and boundary on. The
            // colour is stored as a single ARGB integer, and OnClosed writes it back with ToArgb.
            TrimBoxForm v_form = new TrimBoxForm(new TrimBoxSession(doc, box, v_targets,
                UTL.GetSetting(v_ini, SECTION, "fill", true),
                Color.FromArgb(UTL.GetSetting(v_ini, SECTION, "fillcolor", Color.OrangeRed.ToArgb())),
                UTL.GetSetting(v_ini, SECTION, "boundary", true)))
            {
                Owner = RhinoEtoApp.MainWindow,
            };
            v_form.Show();
            // The slot is filled only after Show succeeds, so IsOpen stays false if construction
            // or showing throws.
            _open = v_form;
            // Redraw so that the new session appears in the views straight away.
            doc.Views.Redraw();
        }

        private TrimBoxForm(TrimBoxSession session)
        {
            // Must run before the first L.STR call, because the title and every label below are
            // looked up by key.
            Register();
            Title = L.STR("Title");
            Resizable = false;
            Maximizable = false;
            Minimizable = false;
            _session = session;

            // Both helpers start enabled. ShowHandles below then sets them from the saved checkbox
            // state.
            _handles = new TrimBoxHandles(session) { Enabled = true };
            _mouse = new TrimBoxMouse(session, _handles)
            {
                Enabled = true,
            };
            // After a mouse drop, the steppers re-read the box. Sizes sets _syncing, so this
            // refresh does not call Resize.
            _mouse.Dropped += (sender, e) => Sizes();

            _showHandles = new CheckBox { Text = L.STR("Show handles"), };
            // Saved value from the ini, defaulting to shown.
            _showHandles.Checked = UTL.GetSetting(IniPath, SECTION, "showhandles", true);
            _showHandles.CheckedChanged += (sender, e) => ShowHandles();
            // Applies the initial state. _busy is false here, so the mouse helper simply follows
            // the checkbox.
            ShowHandles();

            // Initial values come from the session and are set before the handlers are attached
            // below, so setting them does not trigger Restyle.
            _fill = new CheckBox { Text = L.STR("Fill"), Checked = session.Fill, };
            _color = new ColorPicker { Value = ToEto(session.FillColor), };
            _boundary = new CheckBox { Text = L.STR("Boundary"), Checked = session.Boundary, };
            _fill.CheckedChanged += (sender, e) => Restyle();
            _color.ValueChanged += (sender, e) => Restyle();
            _boundary.CheckedChanged += (sender, e) => Restyle();

            TableRow v_size = new TableRow();
            string[] axis = { "X", "Y", "Z" };
            for (int n_axis = 0; n_axis < 3; n_axis++)
            {
                // A per-iteration copy for the lambda. The for variable is shared across
                // iterations, so capturing n_axis directly would give every handler the value 3.
                int axisIndex = n_axis;
                // MinValue is 0, but Resize still rejects lengths at or below TrimBoxMath.Smallest
                // for the current box.
                _sizes[n_axis] = new NumericStepper
                {
                    DecimalPlaces = 3,
                    MinValue = 0,
                    Increment = 1,
                    Width = 85,
                };
                _sizes[n_axis].ValueChanged += (sender, e) => Resize(axisIndex);
                v_size.Cells.Add(new Label { Text = axis[n_axis], VerticalAlignment = VerticalAlignment.Center });
                v_size.Cells.Add(_sizes[n_axis]);
            }
            // A trailing null cell is Eto's empty scaling cell. It takes up the spare width so the
            // steppers keep their fixed size.
            v_size.Cells.Add(null);
            // Fills the steppers from the session box. The handlers are already attached, and
            // _syncing stops them from acting.
            Sizes();

            Button v_add = new Button { Text = L.STR("Add"), };
            v_add.Click += (sender, e) => OnPick(true);
            Button v_remove = new Button { Text = L.STR("Remove"), };
            v_remove.Click += (sender, e) => OnPick(false);
            Button v_extract = new Button { Text = L.STR("Extract"), };
            v_extract.Click += (sender, e) => OnExtract();
            Button v_close = new Button { Text = L.STR("Close"), };
            v_close.Click += (sender, e) => Close();

            // Subscribes to a static event. OnClosed removes the handler; otherwise the static
            // event would keep this form referenced and still call into it.
            RhinoDoc.CloseDocument += OnDocumentClosed;

            TableLayout v_content = new TableLayout
            {
                Padding = new Padding(12, 10, 12, 10),
                Spacing = new Size(5, 8),
            };
            v_content.Rows.Add(new TableRow(_showHandles));
            v_content.Rows.Add(new TableRow(
                new GroupBox
                {
                    Text = L.STR("Section"),
                    Padding = new Padding(8, 6),
                    Content = new TableLayout
                    {
                        Spacing = new Size(8, 5),
                        Rows = { new TableRow(_fill, _color, _boundary, null) },
                    },
                }));
            v_content.Rows.Add(new TableRow(new GroupBox
            {
                Text = L.STR("Size"),
                Padding = new Padding(8, 6),
                Content = new TableLayout { Spacing = new Size(5, 5), Rows = { v_size } },
            }));
            v_content.Rows.Add(new TableRow(new TableLayout
            {
                Padding = new Padding(0, 4, 0, 0),
                Spacing = new Size(5, 5),
                Rows = { new TableRow(v_add, v_remove, v_extract, null, v_close) },
            }));
            Content = v_content;
        }

        /// <summary>
        /// Registers per-culture strings under the keys that L.STR looks up. Several keys differ
        /// from their English text, such as Add, Nothing left and Command running. "Extracted {0}"
        /// is a format string whose placeholder receives the extracted count.
        /// </summary>
        private void Register()
        {
            L.RegSTR("Title", ("en-US", "Box Trim"), ("ko-KR", "박스 트림"), ("ja-JP", "ボックストリム"), ("zh-CN", "方框修剪"), ("zh-TW", "方框修剪"), ("fr-FR", "Découpe par boîte"), ("de-DE", "Box-Trimmen"), ("it-IT", "Taglio a box"), ("es-ES", "Recorte con caja"), ("cs-CZ", "Ořez boxem"), ("pl-PL", "Przycinanie pudełkiem"), ("pt-PT", "Corte por caixa"), ("pt-BR", "Corte por caixa"), ("ru-RU", "Обрезка боксом"));
            L.RegSTR("Section", ("en-US", "Section"), ("ko-KR", "단면"), ("ja-JP", "断面"), ("zh-CN", "剖面"), ("zh-TW", "剖面"), ("fr-FR", "Coupe"), ("de-DE", "Schnitt"), ("it-IT", "Sezione"), ("es-ES", "Sección"), ("cs-CZ", "Řez"), ("pl-PL", "Przekrój"), ("pt-PT", "Secção"), ("pt-BR", "Secção"), ("ru-RU", "Сечение"));
            L.RegSTR("Show handles", ("en-US", "Show handles"), ("ko-KR", "핸들 표시"), ("ja-JP", "ハンドルを表示"), ("zh-CN", "显示手柄"), ("zh-TW", "顯示控點"), ("fr-FR", "Afficher les poignées"), ("de-DE", "Griffe anzeigen"), ("it-IT", "Mostra maniglie"), ("es-ES", "Mostrar tiradores"), ("cs-CZ", "Zobrazit úchyty"), ("pl-PL", "Pokaż uchwyty"), ("pt-PT", "Mostrar pegas"), ("pt-BR", "Mostrar pegas"), ("ru-RU", "Показать ручки"));
            L.RegSTR("Fill", ("en-US", "Fill"), ("ko-KR", "채움"), ("ja-JP", "塗りつぶし"), ("zh-CN", "填充"), ("zh-TW", "填滿"), ("fr-FR", "Remplissage"), ("de-DE", "Füllung"), ("it-IT", "Riempimento"), ("es-ES", "Relleno"), ("cs-CZ", "Výplň"), ("pl-PL", "Wypełnienie"), ("pt-PT", "Preenchimento"), ("pt-BR", "Preenchimento"), ("ru-RU", "Заливка"));
            L.RegSTR("Boundary", ("en-US", "Boundary"), ("ko-KR", "경계선"), ("ja-JP", "境界"), ("zh-CN", "边界"), ("zh-TW", "邊界"), ("fr-FR", "Contour"), ("de-DE", "Rand"), ("it-IT", "Contorno"), ("es-ES", "Contorno"), ("cs-CZ", "Hranice"), ("pl-PL", "Obrys"), ("pt-PT", "Contorno"), ("pt-BR", "Contorno"), ("ru-RU", "Граница"));
            L.RegSTR("Size", ("en-US", "Size"), ("ko-KR", "크기"), ("ja-JP", "サイズ"), ("zh-CN", "大小"), ("zh-TW", "大小"), ("fr-FR", "Taille"), ("de-DE", "Größe"), ("it-IT", "Dimensione"), ("es-ES", "Tamaño"), ("cs-CZ", "Velikost"), ("pl-PL", "Rozmiar"), ("pt-PT", "Tamanho"), ("pt-BR", "Tamanho"), ("ru-RU", "Размер"));
            L.RegSTR("Add", ("en-US", "Add objects"), ("ko-KR", "개체 추가"), ("ja-JP", "オブジェクトを追加"), ("zh-CN", "添加物件"), ("zh-TW", "加入物件"), ("fr-FR", "Ajouter des objets"), ("de-DE", "Objekte hinzufügen"), ("it-IT", "Aggiungi oggetti"), ("es-ES", "Añadir objetos"), ("cs-CZ", "Přidat objekty"), ("pl-PL", "Dodaj obiekty"), ("pt-PT", "Adicionar objetos"), ("pt-BR", "Adicionar objetos"), ("ru-RU", "Добавить объекты"));
            L.RegSTR("Remove", ("en-US", "Remove objects"), ("ko-KR", "개체 빼기"), ("ja-JP", "オブジェクトを削除"), ("zh-CN", "移除物件"), ("zh-TW", "移除物件"), ("fr-FR", "Retirer des objets"), ("de-DE", "Objekte entfernen"), ("it-IT", "Rimuovi oggetti"), ("es-ES", "Quitar objetos"), ("cs-CZ", "Odebrat objekty"), ("pl-PL", "Usuń obiekty"), ("pt-PT", "Remover objetos"), ("pt-BR", "Remover objetos"), ("ru-RU", "Убрать объекты"));
            L.RegSTR("Extract", ("en-US", "Extract"), ("ko-KR", "잘라 남기기"), ("ja-JP", "抽出"), ("zh-CN", "提取"), ("zh-TW", "擷取"), ("fr-FR", "Extraire"), ("de-DE", "Extrahieren"), ("it-IT", "Estrai"), ("es-ES", "Extraer"), ("cs-CZ", "Extrahovat"), ("pl-PL", "Wyodrębnij"), ("pt-PT", "Extrair"), ("pt-BR", "Extrair"), ("ru-RU", "Извлечь"));
            L.RegSTR("Close", ("en-US", "Close"), ("ko-KR", "닫기"), ("ja-JP", "閉じる"), ("zh-CN", "关闭"), ("zh-TW", "關閉"), ("fr-FR", "Fermer"), ("de-DE", "Schließen"), ("it-IT", "Chiudi"), ("es-ES", "Cerrar"), ("cs-CZ", "Zavřít"), ("pl-PL", "Zamknij"), ("pt-PT", "Fechar"), ("pt-BR", "Fechar"), ("ru-RU", "Закрыть"));
            L.RegSTR("Select to add", ("en-US", "Select objects to add to trim box."), ("ko-KR", "트림박스에 추가할 개체들을 선택하세요."), ("ja-JP", "トリムボックスに追加するオブジェクトを選択。"), ("zh-CN", "选取要添加到修剪盒的物件。"), ("zh-TW", "選取要加入修剪盒的物件。"), ("fr-FR", "Sélectionnez les objets à ajouter à la boîte de découpe."), ("de-DE", "Objekte zum Hinzufügen zur Trimmbox wählen."), ("it-IT", "Selezionare gli oggetti da aggiungere al box di taglio."), ("es-ES", "Seleccione los objetos que añadir a la caja de recorte."), ("cs-CZ", "Vyberte objekty k přidání do ořezového boxu."), ("pl-PL", "Wybierz obiekty do dodania do pudełka przycinania."), ("pt-PT", "Selecione os objetos a adicionar à caixa de corte."), ("pt-BR", "Selecione os objetos a adicionar à caixa de corte."), ("ru-RU", "Выберите объекты для добавления в обрезающий бокс."));
            L.RegSTR("Select to remove", ("en-US", "Select objects to remove from trim box."), ("ko-KR", "트림박스에서 제거할 개체들을 선택하세요."), ("ja-JP", "トリムボックスから削除するオブジェクトを選択。"), ("zh-CN", "选取要从修剪盒移除的物件。"), ("zh-TW", "選取要從修剪盒移除的物件。"), ("fr-FR", "Sélectionnez les objets à retirer de la boîte de découpe."), ("de-DE", "Objekte zum Entfernen aus der Trimmbox wählen."), ("it-IT", "Selezionare gli oggetti da rimuovere dal box di taglio."), ("es-ES", "Seleccione los objetos que quitar de la caja de recorte."), ("cs-CZ", "Vyberte objekty k odebrání z ořezového boxu."), ("pl-PL", "Wybierz obiekty do usunięcia z pudełka przycinania."), ("pt-PT", "Selecione os objetos a remover da caixa de corte."), ("pt-BR", "Selecione os objetos a remover da caixa de corte."), ("ru-RU", "Выберите объекты для удаления из обрезающего бокса."));
            L.RegSTR("Extracted {0}", ("en-US", "{0} trimmed object(s) added."), ("ko-KR", "잘린 개체 {0}개를 추가했습니다."), ("ja-JP", "トリムされたオブジェクトを {0} 個追加しました。"), ("zh-CN", "已添加 {0} 个已修剪物件。"), ("zh-TW", "已加入 {0} 個已修剪物件。"), ("fr-FR", "{0} objet(s) découpé(s) ajouté(s)."), ("de-DE", "{0} getrimmte(s) Objekt(e) hinzugefügt."), ("it-IT", "{0} oggetto/i tagliato/i aggiunto/i."), ("es-ES", "{0} objeto(s) recortado(s) añadido(s)."), ("cs-CZ", "Přidáno ořezaných objektů: {0}."), ("pl-PL", "Dodano przyciętych obiektów: {0}."), ("pt-PT", "{0} objeto(s) cortado(s) adicionado(s)."), ("pt-BR", "{0} objeto(s) cortado(s) adicionado(s)."), ("ru-RU", "Добавлено обрезанных объектов: {0}."));
            L.RegSTR("Nothing left", ("en-US", "At least one object must stay in the trim box."), ("ko-KR", "트림 박스에는 개체가 하나 이상 남아 있어야 합니다."), ("ja-JP", "トリムボックスには少なくとも1つのオブジェクトが必要です。"), ("zh-CN", "修剪盒中至少要保留一个物件。"), ("zh-TW", "修剪盒中至少要保留一個物件。"), ("fr-FR", "Au moins un objet doit rester dans la boîte de découpe."), ("de-DE", "Mindestens ein Objekt muss in der Trimmbox bleiben."), ("it-IT", "Almeno un oggetto deve rimanere nel box di taglio."), ("es-ES", "Debe quedar al menos un objeto en la caja de recorte."), ("cs-CZ", "V ořezovém boxu musí zůstat alespoň jeden objekt."), ("pl-PL", "W pudełku przycinania musi pozostać co najmniej jeden obiekt."), ("pt-PT", "Tem de permanecer pelo menos um objeto na caixa de corte."), ("pt-BR", "Tem de permanecer pelo menos um objeto na caixa de corte."), ("ru-RU", "В обрезающем боксе должен остаться хотя бы один объект."));
            L.RegSTR("Command running", ("en-US", "Finish the running command first."), ("ko-KR", "실행 중인 명령을 먼저 끝내세요."), ("ja-JP", "実行中のコマンドを先に終了してください。"), ("zh-CN", "请先结束正在运行的命令。"), ("zh-TW", "請先結束執行中的指令。"), ("fr-FR", "Terminez d'abord la commande en cours."), ("de-DE", "Zuerst den laufenden Befehl beenden."), ("it-IT", "Terminare prima il comando in esecuzione."), ("es-ES", "Termine primero el comando en ejecución."), ("cs-CZ", "Nejprve dokončete spuštěný příkaz."), ("pl-PL", "Najpierw zakończ uruchomione polecenie."), ("pt-PT", "Termine primeiro o comando em execução."), ("pt-BR", "Termine primeiro o comando em execução."), ("ru-RU", "Сначала завершите выполняемую команду."));
        }

        /// <summary>
        /// Eto's FromArgb takes red, green, blue, alpha in that order, so the System.Drawing
        /// components are passed with alpha last.
        /// </summary>
        private static global::Eto.Drawing.Color ToEto(Color color)
            => global::Eto.Drawing.Color.FromArgb(color.R, color.G, color.B, color.A);

        /// <summary>
        /// Reads Eto's byte components (0–255) and passes alpha first, as System.Drawing expects.
        /// For example, opaque red becomes FromArgb(255, 255, 0, 0).
        /// </summary>
        private static Color ToDrawing(global::Eto.Drawing.Color color)
            => Color.FromArgb(color.Ab, color.Rb, color.Gb, color.Bb);

        /// <summary>
        /// Checked is a nullable bool, so an indeterminate (null) state counts as hidden.
        /// </summary>
        private bool Showing => _showHandles.Checked == true;

        /// <summary>
        /// Does nothing once the session has ended. The mouse helper runs only while handles are
        /// shown and no pick is in progress.
        /// </summary>
        private void ShowHandles()
        {
            if (_session.Ended)
                return;
            _handles.Enabled = Showing;
            _mouse.Enabled = Showing && !_busy;
            _session.Document.Views.Redraw();
        }

        /// <summary>
        /// The colour picker is disabled while fill is off. All three style values go to SetFill
        /// together, and the colour is sent even when fill is off.
        /// </summary>
        private void Restyle()
        {
            if (_session.Ended)
                return;
            _color.Enabled = _fill.Checked == true;
            _session.SetFill(_fill.Checked == true, ToDrawing(_color.Value), _boundary.Checked == true);
            _session.Document.Views.Redraw();
        }

        /// <summary>
        /// Copies each axis length of the current box into its stepper, rounded to 6 decimals. For
        /// example, 12.34567891 becomes 12.345679.
        /// </summary>
        private void Sizes()
        {
            _syncing = true;
            TrimFrame v_box = _session.Box;
            for (int n_axis = 0; n_axis < 3; n_axis++)
                _sizes[n_axis].Value = Math.Round(v_box.Along(n_axis).Length, 6);
            _syncing = false;
        }

        private void Resize(int n_axis)
        {
            // Skips events raised by Sizes, and any events after the session has ended.
            if (_syncing || _session.Ended)
                return;
            double n_len = _sizes[n_axis].Value;
            // A length at or below the threshold from TrimBoxMath.Smallest leaves the box
            // unchanged and resets all three steppers to the current box.
            if (n_len <= TrimBoxMath.Smallest(_session.Box))
            {
                Sizes();
                return;
            }
            // The frame that TrimBoxMath.Sized computes from the current box, this axis index and
            // the new length is handed to MoveTo.
            _session.MoveTo(TrimBoxMath.Sized(_session.Box, n_axis, n_len));
            _session.Document.Views.Redraw();
        }

        /// <summary>
        /// Runs an object pick that adds targets to the session when b_add is true and removes
        /// targets when it is false.
        /// </summary>
        private void OnPick(bool b_add)
        {
            if (_busy || _session.Ended)
                return;
            // No pick is started while a Rhino command is running. A message is written to the
            // command line instead.
            if (Rhino.Commands.Command.InCommand())
            {
                RhinoApp.WriteLine(L.STR("Command running"));
                return;
            }
            RhinoDoc v_doc = _session.Document;
            // Snapshot of the current targets, which the selection filter checks during the pick.
            HashSet<Guid> v_held = new HashSet<Guid>(_session.Targets);
            _busy = true;
            // The mouse helper stays off for the whole pick. The finally block restores it from
            // the checkbox.
            _mouse.Enabled = false;
            try
            {
                GetObject v_get = new GetObject();
                v_get.SetCommandPrompt(L.STR(b_add ? "Select to add" : "Select to remove"));
                v_get.GeometryFilter = ObjectType.Surface | ObjectType.Brep | ObjectType.Mesh | ObjectType.SubD | ObjectType.Extrusion;
                v_get.SubObjectSelect = false;
                // Preselection is turned off, so objects that were already selected are not taken
                // as the pick.
                v_get.EnablePreSelect(false, true);
                // Rejects objects the session owns. Add accepts only objects that are not yet
                // targets, and Remove accepts only current targets.
                v_get.SetCustomGeometryFilter((obj, geometry, index) => obj is not null
                    && !_session.Owns(obj.Id)
                    && (b_add ? !v_held.Contains(obj.Id) : v_held.Contains(obj.Id)));
                // At least one object, with no upper limit.
                v_get.GetMultiple(1, 0);
                // A cancel or failure returns here, and the finally block still resets the
                // selection and state.
                if (v_get.CommandResult() != Result.Success)
                    return;
                List<Guid> v_picked = new List<Guid>();
                for (int n_i = 0; n_i < v_get.ObjectCount; n_i++)
                    v_picked.Add(v_get.Object(n_i).ObjectId);
                // Removal is refused when the pick covers every target. The filter allows only
                // held ids, so with 3 targets a pick of 3 is refused, while a pick of 2 drops
                // those 2.
                if (b_add)
                    _session.Add(v_picked);
                else if (v_picked.Count >= _session.Targets.Count)
                    RhinoApp.WriteLine(L.STR("Nothing left"));
                else
                    _session.Drop(v_picked);
            }
            finally
            {
                // Runs on every exit path: clears the pick's selection, redraws, clears _busy and
                // lets the mouse helper follow the checkbox again.
                v_doc.Objects.UnselectAll();
                v_doc.Views.Redraw();
                _busy = false;
                _mouse.Enabled = Showing;
            }
        }

        /// <summary>
        /// Does nothing during a pick or after the session has ended. Otherwise it reports how many
        /// ids Extract returned and selects exactly those objects.
        /// </summary>
        private void OnExtract()
        {
            if (_busy || _session.Ended)
                return;
            List<Guid> v_kept = _session.Extract();
            RhinoApp.WriteLine(L.STR("Extracted {0}", v_kept.Count));
            RhinoDoc v_doc = _session.Document;
            v_doc.Objects.UnselectAll();
            foreach (Guid v_id in v_kept)
                v_doc.Objects.Select(v_id, true, true);
            v_doc.Views.Redraw();
        }

        private void OnDocumentClosed(object sender, DocumentEventArgs e)
        {
            // Reacts only when the closing document is this session's document.
            if (e.Document == _session.Document)
                Close();
        }

        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);
            // Window position is restored after load and saved when closing.
            this.RestorePosition();
        }

        protected override void OnClosing(global::System.ComponentModel.CancelEventArgs e)
        {
            this.SavePosition();
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Unhooks the static event and turns off both helpers. It then saves the session's
            // fill, colour and boundary values, and the handle checkbox state, to the ini before
            // End is called.
            RhinoDoc.CloseDocument -= OnDocumentClosed;
            _mouse.Enabled = false;
            _handles.Enabled = false;
            string v_ini = IniPath;
            UTL.SaveSetting(v_ini, SECTION, "fill", _session.Fill);
            UTL.SaveSetting(v_ini, SECTION, "fillcolor", _session.FillColor.ToArgb());
            UTL.SaveSetting(v_ini, SECTION, "boundary", _session.Boundary);
            UTL.SaveSetting(v_ini, SECTION, "showhandles", Showing);
            _session.End();
            if (_open == this)
                _open = null;
            base.OnClosed(e);
        }
    }
}
