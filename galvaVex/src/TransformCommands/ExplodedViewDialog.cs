/*
 * Drives an interactive exploded view in the active Rhino document: three sliders and a scale
 * factor push each group of object ids away from a shared centre, in proportion to its home
 * point's offset from that centre along each axis. Every slider, scale or link change funnels into
 * Push, which compares the wanted offset of each group with the offset already applied and moves
 * the objects only by the difference. A link check box ties Y and Z to X, and a busy flag stops
 * programmatic slider updates from re-entering the handlers. The current layout can be saved as a
 * named position, the scale and link settings go to an ini file on accept or cancel, and closing
 * without accepting slides everything back home.
 */
using Eto.Forms;
using Rhino;
using Rhino.Geometry;
using ZensaVan.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UTL = ZensaVan.Utilities.UTL;

namespace galvaVex.TransformCommands
{
    class ExplodedViewDialog : UI.GadgetDialog<bool>
    {
        // ini keys --------------------------------------------------------
        const string SECTION = "exploded view";
        /// <summary>
        /// Rebuilt on every access, so the constructor and Remember always read and write the same
        /// file under the same section.
        /// </summary>
        static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

        // The slider range along each axis: the slider reads 0–200, with 0
        // the home position.
        const double FULL = 200.0;

        // The bundles to separate, each exploded as one object ---------------
        readonly List<List<Guid>> _bundles;
        /// <summary>
        /// Home points, indexed in step with _bundles: Push reads _homes[i] for every bundle index,
        /// so this list needs at least as many entries as there are bundles.
        /// </summary>
        readonly List<Point3d> _homes;
        /// <summary>
        /// The point every bundle is pushed away from; a bundle whose home equals the centre has a
        /// zero step and never moves.
        /// </summary>
        readonly Point3d _centre;

        // The move that has been applied to each bundle so far, so a tug can
        // carry the difference instead of adding a fresh translation each time.
        readonly Vector3d[] _applied;

        /// <summary>
        /// Set only by Accepted and cleared by Cancelled; OnClosed reads it to decide whether to
        /// undo the moves.
        /// </summary>
        bool _keep;
        /// <summary>
        /// Raised while the code itself sets slider values, so OnSlide ignores the ValueChanged
        /// events those assignments raise and Push runs once per user action instead of once per
        /// slider.
        /// </summary>
        bool _busy;

        // widgets ----------------------------------------------------------
        readonly Slider _alongX = Bar();
        readonly Slider _alongY = Bar();
        readonly Slider _alongZ = Bar();
        /// <summary>
        /// The multiplier applied on top of the slider ratio; with the minimum of 0, every target
        /// collapses to home whatever the sliders read.
        /// </summary>
        readonly NumericStepper _scale = new NumericStepper { DecimalPlaces = 1, Increment = 1d, MinValue = 0, Width = 60 };
        /// <summary>
        /// When checked, X drives all three axes and the Y and Z sliders are disabled.
        /// </summary>
        readonly CheckBox _linked = new CheckBox();

        public ExplodedViewDialog(List<List<Guid>> v_bundles, List<Point3d> v_homes, Point3d centre)
        {
            L.RegSTR("Title",      new[] { ("en-US", "Exploded View"),              ("ko-KR", "분해 뷰"),                             ("ja-JP", "分解ビュー"),                       ("zh-CN", "分解视图"),                          ("zh-TW", "爆炸視圖"),                          ("fr-FR", "Vue éclatée"),                        ("de-DE", "Explosionsansicht"),                  ("it-IT", "Vista esplosa"),                ("es-ES", "Vista explosionada"),            ("cs-CZ", "Rozložený pohled"),                  ("pl-PL", "Widok rozstrzelony"),              ("pt-PT", "Vista explodida"),                 ("pt-BR", "Vista explodida"),                          ("ru-RU", "Разнесённый вид") });
            L.RegSTR("Axis X",     new[] { ("en-US", "Axis X:"),                    ("ko-KR", "X축:"),                                ("ja-JP", "X軸:"),                             ("zh-CN", "X轴:"),                              ("zh-TW", "X軸:"),                              ("fr-FR", "Axe X :"),                            ("de-DE", "X-Achse:"),                            ("it-IT", "Asse X:"),                      ("es-ES", "Eje X:"),                        ("cs-CZ", "Osa X:"),                            ("pl-PL", "Oś X:"),                           ("pt-PT", "Eixo X:"),                         ("pt-BR", "Eixo X:"),                                  ("ru-RU", "Ось X:") });
            L.RegSTR("Axis Y",     new[] { ("en-US", "Axis Y:"),                    ("ko-KR", "Y축:"),                                ("ja-JP", "Y軸:"),                             ("zh-CN", "Y轴:"),                              ("zh-TW", "Y軸:"),                              ("fr-FR", "Axe Y :"),                            ("de-DE", "Y-Achse:"),                            ("it-IT", "Asse Y:"),                      ("es-ES", "Eje Y:"),                        ("cs-CZ", "Osa Y:"),                            ("pl-PL", "Oś Y:"),                           ("pt-PT", "Eixo Y:"),                         ("pt-BR", "Eixo Y:"),                                  ("ru-RU", "Ось Y:") });
            L.RegSTR("Axis Z",     new[] { ("en-US", "Axis Z:"),                    ("ko-KR", "Z축:"),                                ("ja-JP", "Z軸:"),                             ("zh-CN", "Z轴:"),                              ("zh-TW", "Z軸:"),                              ("fr-FR", "Axe Z :"),                            ("de-DE", "Z-Achse:"),                            ("it-IT", "Asse Z:"),                      ("es-ES", "Eje Z:"),                        ("cs-CZ", "Osa Z:"),                            ("pl-PL", "Oś Z:"),                           ("pt-PT", "Eixo Z:"),                         ("pt-BR", "Eixo Z:"),                                  ("ru-RU", "Ось Z:") });
            L.RegSTR("Link",       new[] { ("en-US", "Link:"),                      ("ko-KR", "연결:"),                              ("ja-JP", "リンク:"),                           ("zh-CN", "链接:"),                              ("zh-TW", "連結:"),                              ("fr-FR", "Lien :"),                             ("de-DE", "Verknüpfung:"),                        ("it-IT", "Collegamento:"),                ("es-ES", "Vínculo:"),                      ("cs-CZ", "Propojení:"),                        ("pl-PL", "Powiązanie:"),                     ("pt-PT", "Ligação:"),                        ("pt-BR", "Ligação:"),                                 ("ru-RU", "Связь:") });
            L.RegSTR("Scale",      new[] { ("en-US", "Scale:"),                     ("ko-KR", "배수:"),                              ("ja-JP", "倍率:"),                            ("zh-CN", "比例:"),                              ("zh-TW", "比例:"),                              ("fr-FR", "Échelle :"),                           ("de-DE", "Maßstab:"),                            ("it-IT", "Scala:"),                       ("es-ES", "Escala:"),                       ("cs-CZ", "Měřítko:"),                          ("pl-PL", "Skala:"),                          ("pt-PT", "Escala:"),                         ("pt-BR", "Escala:"),                                  ("ru-RU", "Масштаб:") });
            L.RegSTR("Save position", new[] { ("en-US", "Save Named Position"),     ("ko-KR", "명명된 위치 저장"),                     ("ja-JP", "名前付き位置を保存"),                 ("zh-CN", "保存已命名位置"),                  ("zh-TW", "儲存已命名位置"),                  ("fr-FR", "Enregistrer la position nommée"),     ("de-DE", "Benannte Position speichern"),         ("it-IT", "Salva posizione denominata"),   ("es-ES", "Guardar posición con nombre"),    ("cs-CZ", "Uložit pojmenovanou polohu"),        ("pl-PL", "Zapisz nazwaną pozycję"),          ("pt-PT", "Guardar posição com nome"),        ("pt-BR", "Guardar posição com nome"),                 ("ru-RU", "Сохранить именованную позицию") });
            L.RegSTR("Name it",    new[] { ("en-US", "Save current objects as"),   ("ko-KR", "현재 위치를 무엇으로 저장할까요"),        ("ja-JP", "現在のオブジェクトの保存名"),          ("zh-CN", "将当前物件保存为"),                  ("zh-TW", "將目前物件儲存為"),                  ("fr-FR", "Enregistrer les objets actuels sous"), ("de-DE", "Aktuelle Objekte speichern als"),     ("it-IT", "Salva gli oggetti correnti come"), ("es-ES", "Guardar los objetos actuales como"), ("cs-CZ", "Uložit aktuální objekty jako"),      ("pl-PL", "Zapisz bieżące obiekty jako"),     ("pt-PT", "Guardar os objetos atuais como"),  ("pt-BR", "Guardar os objetos atuais como"),             ("ru-RU", "Сохранить текущие объекты как") });
            L.RegSTR("Replace?",   new[] { ("en-US", "The named position already exists, do you want to replace it?"), ("ko-KR", "같은 이름의 명명된 위치가 있습니다. 바꿔 쓸까요?"), ("ja-JP", "その名前の位置は既に存在します。置き換えますか?"), ("zh-CN", "该命名位置已存在, 是否替换?"), ("zh-TW", "該命名位置已存在, 是否取代?"), ("fr-FR", "La position nommée existe déjà, voulez-vous la remplacer ?"), ("de-DE", "Die benannte Position existiert bereits. Möchten Sie sie ersetzen?"), ("it-IT", "La posizione denominata esiste già, sostituirla?"), ("es-ES", "La posición con nombre ya existe, ¿desea reemplazarla?"), ("cs-CZ", "Pojmenovaná poloha již existuje, chcete ji nahradit?"), ("pl-PL", "Nazwana pozycja już istnieje, czy chcesz ją zastąpić?"), ("pt-PT", "A posição com nome já existe, pretende substituí-la?"), ("pt-BR", "A posição com nome já existe, pretende substituí-la?"), ("ru-RU", "Именованная позиция уже существует, заменить её?") });
            Title = L.STR("Title");
            Resizable = true;

            // The bundle lists are kept by reference, so ids replaced in Push are also seen by the
            // caller's lists.
            _bundles = v_bundles;
            _homes = v_homes;
            _centre = centre;
            // One entry per bundle, starting as zero vectors because nothing has been moved when
            // the dialog opens.
            _applied = new Vector3d[v_bundles.Count];

            // the last scale and the link remembered in the ini
            var ini = IniPath;
            // Falls back to 2.0 when the key is absent; the key string must match the one written
            // in Remember.
            _scale.Value = UTL.GetSetting(ini, SECTION, "saclefactor", 2.0);
            _linked.Checked = UTL.GetSetting(ini, SECTION, "linked", false);

            // Handlers are attached after the stored scale and link are loaded, so restoring them
            // does not trigger a Push before the dialog is shown.
            _alongX.ValueChanged += OnSlide;
            _alongY.ValueChanged += OnSlide;
            _alongZ.ValueChanged += OnSlide;
            _scale.ValueChanged += OnSlide;
            _linked.CheckedChanged += OnLink;

            var save = new Button { Text = L.STR("Save position"), Width = 140 };
            save.Click += OnSave;

            // Applies the restored link state to the Y and Z sliders before the layout is built.
            Sync();

            Build(new TableLayout
            {
                Spacing = new Eto.Drawing.Size(5, 5),
                Rows =
                {
                    new TableRow(
                        new TableLayout
                        {
                            Spacing = new Eto.Drawing.Size(5, 5),
                            Rows =
                            {
                                new TableRow(new Label { Text = L.STR("Axis X") }, _alongX),
                                new TableRow(new Label { Text = L.STR("Axis Y") }, _alongY),
                                new TableRow(new Label { Text = L.STR("Axis Z") }, _alongZ),
                            }
                        }),
                    new TableRow(
                        new TableLayout
                        {
                            Padding = new Eto.Drawing.Padding(0, 8, 0, 0),
                            Spacing = new Eto.Drawing.Size(5, 5),
                            Rows =
                            {
                                new TableRow(new Label { Text = L.STR("Link") }, _linked,
                                             new Label { Text = L.STR("Scale") }, _scale, null, save)
                            }
                        })
                }
            });
        }

        /// <summary>
        /// Builds one axis slider running from 0 to FULL with a tick every tenth of the range
        /// (every 20).
        /// </summary>
        static Slider Bar()
        {
            return new Slider
            {
                MinValue = 0,
                MaxValue = (int)FULL,
                Value = 0,
                TickFrequency = (int)(FULL / 10),
                Orientation = Orientation.Horizontal,
                Width = 250
            };
        }

        // link the three axes so they slide together ---------------------------
        void OnLink(object sender, EventArgs e)
        {
            // Updates the enabled state first so the Y and Z sliders are locked as soon as linking
            // is turned on.
            Sync();
            if (_linked.Checked == true)
            {
                // Copying X into Y and Z under the busy flag keeps OnSlide from pushing twice; the
                // single Push below then applies the combined change.
                _busy = true;
                _alongY.Value = _alongX.Value;
                _alongZ.Value = _alongX.Value;
                _busy = false;
            }
            // Runs even when unlinking, although the slider values are unchanged then and Push
            // finds nothing owed.
            Push();
        }

        /// <summary>
        /// Y and Z are disabled exactly while linked, so only X can be dragged.
        /// </summary>
        void Sync()
        {
            bool lnk = _linked.Checked == true;
            _alongY.Enabled = !lnk;
            _alongZ.Enabled = !lnk;
        }

        void OnSlide(object sender, EventArgs e)
        {
            // Skips the events raised by the code's own slider assignments; the caller runs Push
            // itself afterwards.
            if (_busy) return;
            // Only a change on X is mirrored; a change from the scale stepper just re-pushes with
            // the current slider values.
            if (_linked.Checked == true && sender == _alongX)
            {
                _busy = true;
                _alongY.Value = _alongX.Value;
                _alongZ.Value = _alongX.Value;
                _busy = false;
            }
            Push();
        }

        // move each bundle out along the axes given by the ratios ---------------
        void Push()
        {
            // With no active document nothing is moved and _applied keeps its values, so the next
            // successful Push still moves by the right difference.
            var doc = RhinoDoc.ActiveDoc;
            if (doc == null) return;

            double scale = _scale.Value;
            // Each ratio is slider over FULL times scale; for example X at 100 with scale 2 gives
            // 100 / 200 * 2 = 1.0.
            double rx = (_alongX.Value / FULL) * scale;
            double ry = (_alongY.Value / FULL) * scale;
            double rz = (_alongZ.Value / FULL) * scale;

            // Redraw is held off during the loop so all bundles move before a single redraw at the
            // end.
            doc.Views.RedrawEnabled = false;

            for (int i = 0; i < _bundles.Count; i++)
            {
                // the step from the centre to the bundle's home
                var step = _homes[i] - _centre;
                // Scales each component by its own axis ratio; with home (10, 4, 0), centre at the
                // origin and rx = 1.0, ry = 0, the target offset is (10, 0, 0).
                var target = new Vector3d(step.X * rx, step.Y * ry, step.Z * rz);

                // what is owed is the target less what already stands
                var delta = target - _applied[i];
                // A negligible delta is skipped without touching _applied, which is still within
                // that tiny amount of the target.
                if (delta.IsTiny()) continue;

                var move = Transform.Translation(delta);
                var bundle = _bundles[i];
                for (int k = 0; k < bundle.Count; k++)
                {
                    // The returned id replaces the stored one when it is not empty, so later moves
                    // and a saved position refer to the object that now holds the geometry.
                    var moved = doc.Objects.Transform(bundle[k], move, true);
                    if (moved != Guid.Empty) bundle[k] = moved;
                }
                // Recorded after every object in the bundle has been moved, so the next call
                // measures from this target.
                _applied[i] = target;
            }

            doc.Views.RedrawEnabled = true;
            doc.Views.Redraw();
        }

        // keep the pushed-out positions as a named position ----------------------
        void OnSave(object sender, EventArgs e)
        {
            var doc = RhinoDoc.ActiveDoc;
            if (doc == null) return;

            string name;
            // A cancelled edit box returns false and ends the save.
            if (!Rhino.UI.Dialogs.ShowEditBox(Title, L.STR("Name it"), "", false, out name)) return;
            // Blank or whitespace-only names are dropped; the rest are trimmed before the
            // duplicate check, so " A " and "A" count as the same name.
            if (string.IsNullOrWhiteSpace(name)) return;
            name = name.Trim();

            // An existing name is overwritten only after the user answers Yes; any other answer
            // leaves it untouched.
            if (Array.IndexOf(doc.NamedPositions.Names, name) >= 0)
            {
                var answer = Rhino.UI.Dialogs.ShowMessage(L.STR("Replace?"), Title,
                    Rhino.UI.ShowMessageButton.YesNo, Rhino.UI.ShowMessageIcon.Question);
                if (answer != Rhino.UI.ShowMessageResult.Yes) return;
            }

            // All bundles are flattened into one id list, so the named position stores every
            // object at its current, pushed-out place.
            var all = new List<Guid>();
            foreach (var bundle in _bundles) all.AddRange(bundle);
            doc.NamedPositions.Save(name, all);
        }

        /// <summary>
        /// Marks the moves as kept so OnClosed leaves the objects where they are.
        /// </summary>
        protected override bool Accepted()
        {
            _keep = true;
            Remember();
            return true;
        }

        /// <summary>
        /// Both closing paths save the scale and link, so the next dialog opens with them even
        /// after a cancel.
        /// </summary>
        protected override bool Cancelled()
        {
            _keep = false;
            Remember();
            return false;
        }

        /// <summary>
        /// Writes under the same section and keys the constructor reads back.
        /// </summary>
        void Remember()
        {
            var ini = IniPath;
            UTL.SaveSetting(ini, SECTION, "saclefactor", _scale.Value);
            UTL.SaveSetting(ini, SECTION, "linked", _linked.Checked == true);
        }

        protected override void OnClosed(EventArgs e)
        {
            // closing without accepting takes what was done back out ---------
            if (!_keep)
            {
                // Zeroing the sliders under the busy flag makes the following Push compute zero
                // targets, so each bundle moves by minus its applied offset and returns home in
                // one step.
                _busy = true;
                _alongX.Value = 0;
                _alongY.Value = 0;
                _alongZ.Value = 0;
                _busy = false;
                Push();
            }
            // Called after the undo so the objects are back in place before the base close
            // handling runs.
            base.OnClosed(e);
        }
    }
}
