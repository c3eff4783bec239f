using galvaVex.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Morphs;
using Rhino.Input;
using Rhino.Input.Custom;
using ZensaVan.Localization;
using ZensaVan.Utilities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using UTL = ZensaVan.Utilities.UTL;

namespace galvaVex.SurfaceCommands
{
    /// <summary>
    ///     Creates a pipe - a surface of revolution - around a curve.
    ///     
    ///     The radius is not fixed at the ends only: handles can be put anywhere along the curve, and the pipe's profile
    ///     runs smoothly through every one of them.
    ///     
    ///     A handle is a length along the curve and a radius.  The profile lies in the XY plane with the length running up
    ///     world Y; it is revolved about the world Y axis and then flowed from that axis onto the curve.
    /// </summary>
    public class PipeSmoothCommand : Command
    {
        /// <summary>
        /// Built before the constructor body runs, so the strings registered below have a localizer
        /// to go into.
        /// </summary>
        private readonly Localizer L = Localizer.Create();

        public PipeSmoothCommand()
        {
            // The most recently constructed command becomes the static Instance.
            Instance = this;
            RegisterLocalization();
        }

        private const string SECTION = "pipesmooth";

        /// <summary>
        /// A handle is a curve parameter T and a radius. Its length along the curve is worked out
        /// from T only when a profile or a nearest handle is needed, so T may sit anywhere in the
        /// curve's domain.
        /// </summary>
        private class Handle
        {
            public Handle(double t, double f_radius)
            {
                T = t;
                Radius = f_radius;
            }

            public double T;
            public double Radius;
        }

        /// <summary>What the pipe is built from.</summary>
        private class Session
        {
            /// <summary>
            /// Kept in the order the handles were added. Profile sorts its own copy of the points,
            /// so this list never needs to be ordered.
            /// </summary>
            public readonly List<Handle> Handles = new List<Handle>();
            /// <summary>
            /// Preview rings and rails, used only while dragging. Rebuild clears them and Wire
            /// fills them again.
            /// </summary>
            public readonly List<Curve>  Wires   = new List<Curve>();

            /// <summary>
            /// A duplicate of the picked curve, so the document object is never changed while
            /// editing.
            /// </summary>
            public Curve           Spine;
            public bool            Tangent;
            public double          Tolerance;
            /// <summary>
            /// Null whenever fewer than two usable handles remain or the build fails. Both the
            /// Enter check in Edit and RunCommand rely on that.
            /// </summary>
            public Brep            Pipe;
            /// <summary>
            /// The handle under the pointer, or the one being dragged. The conduit uses it with
            /// Dragging to leave out the plain-colour copy of that handle.
            /// </summary>
            public Handle          Active;
            public Grip            ActiveGrip;
            /// <summary>
            /// While this is true the conduit draws no shaded pipe and leaves out the dragged
            /// handle, because the drag getter draws the wires and that handle itself.
            /// </summary>
            public bool            Dragging;
        }

        // Handles are blue, the one being worked orange, the wires grey.
        private static readonly Color HANDLE = Color.FromArgb(0, 120, 255);
        private static readonly Color ACTIVE = Color.FromArgb(255, 110, 0);
        private static readonly Color WIRE   = Color.FromArgb(70, 70, 70);
        /// <summary>
        /// Hit distance in client pixels, used both for grips and for clicks on the curve.
        /// </summary>
        private const int GRIP_PIXELS = 12;

        /// <summary>Which part of a handle the pointer is over: its centre or its rim.</summary>
        private enum Grip
        {
            Centre,
            Rim
        }

        // The preview wireframe: rings along the spine and rails running down between them.
        private const int WIRE_RINGS = 32;
        /// <summary>
        /// Rails are spaced evenly round each ring: 8 rails gives one every 45 degrees.
        /// </summary>
        private const int WIRE_RAILS = 8;

        #region Required overrides

        public static PipeSmoothCommand Instance { get; private set; }

        public override string EnglishName => "PipeSmooth";

        /// <summary>
        /// Settings are read and written under the "pipesmooth" section of this file.
        /// </summary>
        private static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

        private void RegisterLocalization()
        {
            L.RegSTR("Select curve",      ("en-US", "Select curve to create pipe around."), ("ko-KR", "파이프를 생성할 커브를 선택하세요."), ("ja-JP", "パイプを作成するカーブを選択。"), ("zh-CN", "选取要创建管道的曲线。"), ("zh-TW", "選取要建立管道的曲線。"), ("fr-FR", "Sélectionnez la courbe autour de laquelle créer le tuyau."), ("de-DE", "Kurve für die Rohrerstellung wählen."), ("it-IT", "Selezionare la curva attorno a cui creare il tubo."), ("es-ES", "Seleccione la curva alrededor de la cual crear el tubo."), ("cs-CZ", "Vyberte křivku, kolem které se vytvoří trubka."), ("pl-PL", "Wybierz krzywą, wokół której utworzyć rurę."), ("pt-PT", "Selecione a curva em torno da qual criar o tubo."), ("pt-BR", "Selecione a curva em torno da qual criar o tubo."), ("ru-RU", "Выберите кривую, вокруг которой создать трубу."));
            L.RegSTR("Add handle",        ("en-US", "Click the curve to add a handle, or a handle grip to edit it. Press Enter when done"), ("ko-KR", "커브를 찍어 핸들을 추가하거나, 핸들을 잡아 고치세요. 끝나면 엔터"), ("ja-JP", "カーブをクリックしてハンドルを追加、またはハンドルのグリップをクリックして編集。完了したら Enter"), ("zh-CN", "点击曲线添加手柄, 或点击手柄的控点进行编辑。完成后按 Enter"), ("zh-TW", "點擊曲線加入控點, 或點擊控點的握把進行編輯。完成後按 Enter"), ("fr-FR", "Cliquez sur la courbe pour ajouter une poignée, ou sur une poignée pour la modifier. Appuyez sur Entrée une fois terminé"), ("de-DE", "Kurve anklicken, um einen Griff hinzuzufügen, oder einen Griff anfassen, um ihn zu bearbeiten. Zum Beenden die Eingabetaste drücken"), ("it-IT", "Fare clic sulla curva per aggiungere una maniglia, o su una maniglia per modificarla. Premere Invio al termine"), ("es-ES", "Haga clic en la curva para añadir un tirador, o en un tirador para editarlo. Pulse Intro al terminar"), ("cs-CZ", "Kliknutím na křivku přidáte úchyt, kliknutím na úchyt jej upravíte. Po dokončení stiskněte Enter"), ("pl-PL", "Kliknij krzywą, aby dodać uchwyt, lub uchwyt, aby go edytować. Po zakończeniu naciśnij Enter"), ("pt-PT", "Clique na curva para adicionar um pega, ou num pega para o editar. Prima Enter ao terminar"), ("pt-BR", "Clique na curva para adicionar um pega, ou num pega para o editar. Prima Enter ao terminar"), ("ru-RU", "Щёлкните кривую, чтобы добавить ручку, или ручку, чтобы изменить её. По завершении нажмите Enter"));
            L.RegSTR("Radius of handle",  ("en-US", "Radius <{0}>"), ("ko-KR", "반경 <{0}>"), ("ja-JP", "半径 <{0}>"), ("zh-CN", "半径 <{0}>"), ("zh-TW", "半徑 <{0}>"), ("fr-FR", "Rayon <{0}>"), ("de-DE", "Radius <{0}>"), ("it-IT", "Raggio <{0}>"), ("es-ES", "Radio <{0}>"), ("cs-CZ", "Poloměr <{0}>"), ("pl-PL", "Promień <{0}>"), ("pt-PT", "Raio <{0}>"), ("pt-BR", "Raio <{0}>"), ("ru-RU", "Радиус <{0}>"));
            L.RegSTR("New position",      ("en-US", "New position on the curve (Enter to keep)"), ("ko-KR", "커브 위의 새 위치 (엔터: 그대로)"), ("ja-JP", "カーブ上の新しい位置 (Enter でそのまま)"), ("zh-CN", "曲线上的新位置 (按 Enter 保持不变)"), ("zh-TW", "曲線上的新位置 (按 Enter 保持不變)"), ("fr-FR", "Nouvelle position sur la courbe (Entrée pour conserver)"), ("de-DE", "Neue Position auf der Kurve (Eingabetaste zum Beibehalten)"), ("it-IT", "Nuova posizione sulla curva (Invio per mantenere)"), ("es-ES", "Nueva posición en la curva (Intro para mantener)"), ("cs-CZ", "Nová poloha na křivce (Enter ponechá beze změny)"), ("pl-PL", "Nowa pozycja na krzywej (Enter, aby zachować)"), ("pt-PT", "Nova posição na curva (Enter para manter)"), ("pt-BR", "Nova posição na curva (Enter para manter)"), ("ru-RU", "Новая позиция на кривой (Enter — оставить)"));
            L.RegSTR("Pick handle to delete", ("en-US", "Pick a handle to delete"), ("ko-KR", "지울 핸들을 고르세요"), ("ja-JP", "削除するハンドルを選択"), ("zh-CN", "选取要删除的手柄"), ("zh-TW", "選取要刪除的控點"), ("fr-FR", "Sélectionnez la poignée à supprimer"), ("de-DE", "Zu löschenden Griff wählen"), ("it-IT", "Selezionare la maniglia da eliminare"), ("es-ES", "Seleccione el tirador que eliminar"), ("cs-CZ", "Vyberte úchyt ke smazání"), ("pl-PL", "Wybierz uchwyt do usunięcia"), ("pt-PT", "Selecione o pega a eliminar"), ("pt-BR", "Selecione o pega a eliminar"), ("ru-RU", "Выберите ручку для удаления"));
            L.RegSTR("Need two",          ("en-US", "Input more than 2 radius"), ("ko-KR", "2개 이상의 반경이 필요합니다."), ("ja-JP", "半径を2つ以上入力してください"), ("zh-CN", "请输入至少 2 个半径"), ("zh-TW", "請輸入至少 2 個半徑"), ("fr-FR", "Saisissez au moins 2 rayons"), ("de-DE", "Mindestens 2 Radien eingeben"), ("it-IT", "Inserire almeno 2 raggi"), ("es-ES", "Introduzca al menos 2 radios"), ("cs-CZ", "Zadejte alespoň 2 poloměry"), ("pl-PL", "Podaj co najmniej 2 promienie"), ("pt-PT", "Introduza pelo menos 2 raios"), ("pt-BR", "Introduza pelo menos 2 raios"), ("ru-RU", "Введите не менее 2 радиусов"));
            L.RegSTR("Failed",            ("en-US", "Could not build the pipe."), ("ko-KR", "파이프를 만들지 못했습니다."), ("ja-JP", "パイプを作成できませんでした。"), ("zh-CN", "无法创建管道。"), ("zh-TW", "無法建立管道。"), ("fr-FR", "Impossible de créer le tuyau."), ("de-DE", "Das Rohr konnte nicht erstellt werden."), ("it-IT", "Impossibile creare il tubo."), ("es-ES", "No se pudo crear el tubo."), ("cs-CZ", "Trubku se nepodařilo vytvořit."), ("pl-PL", "Nie udało się utworzyć rury."), ("pt-PT", "Não foi possível criar o tubo."), ("pt-BR", "Não foi possível criar o tubo."), ("ru-RU", "Не удалось создать трубу."));
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!LicenseValidator.ValidateOrPromptUser())
                return Result.Cancel;

            // The prompt lets only curves be picked, but Curve() can still return null, and that
            // is checked next.
            Result v_get = RhinoGet.GetOneObject(L.STR("Select curve"), false, ObjectType.Curve, out ObjRef v_object);

            if (v_get != Result.Success)
                return v_get;

            Curve v_curve = v_object.Curve();

            if (v_curve == null)
                return Result.Failure;

            // The picked curve is unselected so its highlight does not cover the preview.
            doc.Objects.UnselectAll();

            string v_ini = IniPath;

            Session v_session = new Session
            {
                Spine     = v_curve.DuplicateCurve(),
                Tangent   = UTL.GetSetting(v_ini, SECTION, "tangent", true),
                Tolerance = System.Math.Max(1e-7, UTL.GetSetting(v_ini, SECTION, "tolerance", doc.ModelAbsoluteTolerance))
            };

            // With no stored radius, the default is a twentieth of the curve length.
            double     f_radius = UTL.GetSetting(v_ini, SECTION, "radius", DefaultRadius(v_session.Spine));
            PipePreviewConduit v_preview = new PipePreviewConduit(v_session) { Enabled = true };
            Result     v_result;

            try
            {
                doc.Views.Redraw();

                // f_radius is passed by ref so the last radius typed or dragged is what gets saved
                // below.
                v_result = Edit(doc, v_session, ref f_radius);
            }
            finally
            {
                // The conduit is always switched off, even if Edit throws, so no preview is left
                // drawn in the viewports.
                v_preview.Enabled = false;
                doc.Views.Redraw();
            }

            // Settings are saved whatever the result, so a cancelled run still remembers its
            // options.
            UTL.SaveSetting(v_ini, SECTION, "tangent",   v_session.Tangent);
            UTL.SaveSetting(v_ini, SECTION, "tolerance", v_session.Tolerance);
            UTL.SaveSetting(v_ini, SECTION, "radius",    f_radius);

            if (v_result != Result.Success)
                return v_result;

            if (v_session.Pipe == null)
            {
                RhinoApp.WriteLine(L.STR("Failed"));

                return Result.Failure;
            }

            // Only the finished pipe is added. The spine is a private copy and is dropped.
            doc.Objects.AddBrep(v_session.Pipe);
            doc.Views.Redraw();

            return Result.Success;
        }
        #endregion

        // ---------------------------------------------------------------------
        // Working it out
        // ---------------------------------------------------------------------

        /// <summary>
        ///     Adds a handle where the curve is clicked and edits the one whose grip is clicked, until Enter is pressed with at
        ///     least two handles and a pipe built from them.  Radius, Tangent and Tolerance are options; Delete appears once
        ///     there is a handle to take away.
        /// </summary>
        private Result Edit(RhinoDoc doc, Session session, ref double f_radius)
        {
            while (true)
            {
                // A new getter is made on each pass, so the option defaults show the current
                // radius, tangent and tolerance, and Delete can come and go.
                HoverGetter v_getter = new HoverGetter(session);

                v_getter.SetCommandPrompt(L.STR("Add handle"));
                v_getter.AcceptNothing(true);
                v_getter.AcceptNumber(true, false);

                // A radius option never goes below the tolerance, the same floor the drags use.
                OptionDouble v_radius    = new OptionDouble(f_radius, true, session.Tolerance);
                OptionToggle v_tangent   = new OptionToggle(session.Tangent, "False", "True");
                OptionDouble v_tolerance = new OptionDouble(session.Tolerance, true, 1e-7);

                v_getter.AddOptionDouble("Radius", ref v_radius);
                v_getter.AddOptionToggle("Tangent", ref v_tangent);
                v_getter.AddOptionDouble("Tolerance", ref v_tolerance);

                // With no handles, v_delete is -1. OptionIndex never returns that, so Delete
                // cannot be picked by mistake.
                int v_delete = session.Handles.Count > 0 ? v_getter.AddOption("Delete") : -1;

                GetResult v_result = v_getter.Get();
                // The hover handler sets Active while the pointer moves. It is cleared here so the
                // foreground does not keep that handle highlighted.
                session.Active = null;

                if (v_result == GetResult.Point)
                {
                    RhinoViewport v_viewport = v_getter.View()?.ActiveViewport;

                    if (v_viewport != null)
                    {
                        System.Drawing.Point v_screen = v_getter.Point2d();
                        Handle               v_hit    = HitGrip(session, v_viewport, v_screen, out Grip v_grip);

                        // A grip wins over the curve, so a click near an existing handle edits it
                        // instead of adding a new one on top.
                        if (v_hit != null)
                        {
                            if (v_grip == Grip.Rim)
                                DragRadius(doc, session, v_hit);
                            else
                                DragAlong(doc, session, v_hit);
                        }
                        else if (HitCurve(session.Spine, v_viewport, v_screen, out double f_t))
                        {
                            // A new handle starts at the current default radius, and the drag that
                            // follows sets its real size.
                            Handle v_new = new Handle(f_t, f_radius);

                            session.Handles.Add(v_new);

                            // DragRadius returns false only when the drag is cancelled. In that
                            // case the new handle is taken out again and the pipe rebuilt without
                            // it.
                            if (DragRadius(doc, session, v_new))
                            {
                                // The accepted radius becomes the default for the next handle.
                                f_radius = v_new.Radius;
                            }
                            else
                            {
                                session.Handles.Remove(v_new);
                                Rebuild(doc, session);
                            }
                        }
                    }
                }
                else if (v_result == GetResult.Number)
                {
                    // A number typed at the main prompt only sets the default radius for new
                    // handles. Values at or under the tolerance are ignored.
                    if (v_getter.Number() > session.Tolerance)
                        f_radius = v_getter.Number();
                }
                else if (v_result == GetResult.Option)
                {
                    // A change to the radius option alone causes no rebuild, since it only affects
                    // handles added later.
                    f_radius = v_radius.CurrentValue;

                    // The current values are compared before they are copied, so a rebuild happens
                    // only when something the build uses has changed.
                    bool v_changed = session.Tangent != v_tangent.CurrentValue || session.Tolerance != v_tolerance.CurrentValue;

                    session.Tangent   = v_tangent.CurrentValue;
                    session.Tolerance = v_tolerance.CurrentValue;

                    if (v_getter.OptionIndex() == v_delete)
                        DeleteHandle(doc, session);
                    else if (v_changed)
                        Rebuild(doc, session);
                }
                else if (v_result == GetResult.Nothing)
                {
                    // Enter finishes only with a pipe in hand. Otherwise a message is shown and
                    // the loop asks again.
                    if (session.Handles.Count >= 2 && session.Pipe != null)
                        return Result.Success;

                    RhinoApp.WriteLine(L.STR(session.Handles.Count < 2 ? "Need two" : "Failed"));
                }
                else
                {
                    return Result.Cancel;
                }
            }
        }

        // ---------------------------------------------------------------------
        // The getter
        // ---------------------------------------------------------------------
        //
        // The getter keeps track of the handle grip under the pointer while it moves, so a click on a grip edits that handle
        // rather than adding a new one.

        private class HoverGetter : GetPoint
        {
            public HoverGetter(Session session)
            {
                _session = session;
            }

            private readonly Session _session;

            protected override void OnMouseMove(GetPointMouseEventArgs e)
            {
                base.OnMouseMove(e);

                // Both the nearest grip and its kind are updated on every move. When nothing is in
                // reach, Active becomes null.
                _session.Active = HitGrip(_session, e.Viewport, e.WindowPoint, out Grip v_grip);
                _session.ActiveGrip = v_grip;
            }

            // The grip that has the pointer on it, in full brightness, so it is plain before the click that would move it.
            protected override void OnDynamicDraw(GetPointDrawEventArgs e)
            {
                base.OnDynamicDraw(e);

                if (_session.Active == null)
                    return;

                // The rim marker sits at the frame's X direction at the handle's radius, the same
                // point HitGrip tests against.
                Point3d v_marker = _session.ActiveGrip == Grip.Rim
                    ? RimOf(_session, _session.Active)
                    : _session.Spine.PointAt(_session.Active.T);

                e.Display.DrawPoint(v_marker, PointStyle.RoundActivePoint, 9, ACTIVE);
            }
        }

        // ---------------------------------------------------------------------
        // Dragging
        // ---------------------------------------------------------------------
        //
        // The radius getter measures from the handle's centre in the handle's own plane; the along getter slides the handle
        // on the curve.  Both rebuild the wires as the pointer moves.

        private class RadiusGetter : GetPoint
        {
            public RadiusGetter(Session session, Handle handle, Plane plane)
            {
                _session = session;
                _handle  = handle;
                _plane   = plane;
            }

            private readonly Handle _handle;
            private readonly Plane  _plane;
            private readonly Session _session;

            protected override void OnMouseMove(GetPointMouseEventArgs e)
            {
                base.OnMouseMove(e);

                // The radius is the distance from the handle's centre to the pointer. The getter
                // is held to the handle's plane, so this distance lies in that plane.
                double f_radius = _plane.Origin.DistanceTo(e.Point);

                // Distances at or under the tolerance leave the last radius in place, so the pipe
                // never passes through a zero or near-zero radius while dragging.
                if (f_radius <= _session.Tolerance)
                    return;

                _handle.Radius = f_radius;

                // Only the light wireframe is made on each move. The full brep is built once, when
                // the drag ends.
                Wire(_session);
            }

            protected override void OnDynamicDraw(GetPointDrawEventArgs e)
            {
                base.OnDynamicDraw(e);

                DrawDragged(e.Display, _session, _handle);
            }
        }

        private class AlongGetter : GetPoint
        {
            public AlongGetter(Session session, Handle handle)
            {
                _session = session;
                _handle  = handle;
            }

            private readonly Session _session;
            private readonly Handle  _handle;

            protected override void OnMouseMove(GetPointMouseEventArgs e)
            {
                base.OnMouseMove(e);

                // If the pointer cannot be pulled onto the curve, the handle stays at its last
                // parameter.
                if (!_session.Spine.ClosestPoint(e.Point, out double f_t))
                    return;

                _handle.T = f_t;

                Wire(_session);
            }

            protected override void OnDynamicDraw(GetPointDrawEventArgs e)
            {
                base.OnDynamicDraw(e);

                DrawDragged(e.Display, _session, _handle);
            }
        }

        // ---------------------------------------------------------------------
        // Drawing it as it goes
        // ---------------------------------------------------------------------

        private class PipePreviewConduit : DisplayConduit
        {
            public PipePreviewConduit(Session session)
            {
                _session = session;
            }

            private readonly Session _session;
            private readonly DisplayMaterial _material = new DisplayMaterial(Color.FromArgb(200, 215, 230), 0.35);

            protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
            {
                base.CalculateBoundingBox(e);

                // Everything that may be drawn is included in the box, including handle circles
                // that reach past the pipe, so none of it is clipped.
                if (_session.Pipe != null)
                    e.IncludeBoundingBox(_session.Pipe.GetBoundingBox(false));

                foreach (Curve v_ring in _session.Wires)
                    e.IncludeBoundingBox(v_ring.GetBoundingBox(false));

                foreach (Handle v_handle in _session.Handles)
                {
                    // Each handle is drawn at its own frame and radius, so its circle has to be
                    // part of the bounds.
                    Circle v_circle = new Circle(FrameAt(_session.Spine, v_handle.T), v_handle.Radius);

                    e.IncludeBoundingBox(v_circle.BoundingBox);
                }
            }

            protected override void PostDrawObjects(DrawEventArgs e)
            {
                base.PostDrawObjects(e);

                // A drag is drawn by the getter itself.
                if (_session.Dragging)
                    return;

                if (_session.Pipe != null)
                {
                    e.Display.DrawBrepShaded(_session.Pipe, _material);
                    e.Display.DrawBrepWires(_session.Pipe, WIRE, 0);
                }
            }

            protected override void DrawForeground(DrawEventArgs e)
            {
                base.DrawForeground(e);

                foreach (Handle v_handle in _session.Handles)
                {
                    // Only the handle being dragged is left out, because DrawDragged draws it in
                    // the active colour.
                    if (!_session.Dragging || !ReferenceEquals(v_handle, _session.Active))
                        DrawHandle(e.Display, _session, v_handle, HANDLE);
                }
            }
        }

        // ---------------------------------------------------------------------
        // The handles
        // ---------------------------------------------------------------------

        /// <summary>
        ///     Slides a handle along the curve.  Enter, or a point that cannot be put on the curve, leaves it where it was.
        /// </summary>
        private void DragAlong(RhinoDoc doc, Session session, Handle handle)
        {
            // Kept so that Enter or a failed projection puts the handle back where it was.
            double f_previous_t = handle.T;

            session.Active     = handle;
            session.ActiveGrip = Grip.Centre;
            session.Dragging   = true;

            // The wires are made before the getter runs, so the first frame of the drag already
            // has a preview.
            Wire(session);
            doc.Views.Redraw();

            AlongGetter v_getter = new AlongGetter(session, handle);

            v_getter.SetCommandPrompt(L.STR("New position"));
            // The getter is held to the spine, so the picked point is already on the curve.
            // ClosestPoint then turns it back into a parameter.
            v_getter.Constrain(session.Spine, false);
            v_getter.AcceptNothing(true);

            if (v_getter.Get() == GetResult.Point && session.Spine.ClosestPoint(v_getter.Point(), out double f_t))
                handle.T = f_t;
            else
                handle.T = f_previous_t;

            // Dragging is switched off before Rebuild, so the redraw that Rebuild does shows the
            // shaded pipe again.
            session.Active     = null;
            session.Dragging   = false;

            Rebuild(doc, session);
        }

        private bool DragRadius(RhinoDoc doc, Session session, Handle handle)
        {
            // The frame is taken once, at the start. The handle does not move along the curve
            // during a radius drag.
            Plane v_plane           = FrameAt(session.Spine, handle.T);
            // Kept so that a too-small pick, Enter or Escape can put the old radius back.
            double f_inputted_radius = handle.Radius;

            session.Active     = handle;
            session.ActiveGrip = Grip.Rim;
            session.Dragging   = true;

            Wire(session);
            doc.Views.Redraw();

            RadiusGetter v_getter = new RadiusGetter(session, handle, v_plane);

            v_getter.SetCommandPrompt(L.STR("Radius of handle", System.Math.Round(handle.Radius, 4)));
            v_getter.SetBasePoint(v_plane.Origin, false);
            v_getter.DrawLineFromPoint(v_plane.Origin, true);
            v_getter.Constrain(v_plane, false);
            v_getter.AcceptNothing(true);
            v_getter.AcceptNumber(true, false);

            GetResult v_result = v_getter.Get();
            // The return value is true unless the getter ends in something other than a point, a
            // number or Enter. The caller treats false as a cancel and removes a new handle.
            bool      v_cancel = true;

            if (v_result == GetResult.Point)
            {
                double f_radius = v_plane.Origin.DistanceTo(v_getter.Point());

                // A pick at or inside the tolerance keeps the radius the handle had before.
                handle.Radius = f_radius > session.Tolerance ? f_radius : f_inputted_radius;
            }
            else if (v_result == GetResult.Number)
            {
                handle.Radius = v_getter.Number() > session.Tolerance ? v_getter.Number() : f_inputted_radius;
            }
            else
            {
                handle.Radius = f_inputted_radius;
                // Enter keeps the handle at its old radius and still counts as accepted. Escape
                // and anything else count as a cancel.
                v_cancel      = v_result == GetResult.Nothing;
            }

            session.Active     = null;
            session.Dragging   = false;

            Rebuild(doc, session);

            return v_cancel;
        }

        /// <summary>
        ///     Takes away the handle whose grip is picked, or else the one nearest along the curve to the picked point.
        /// </summary>
        private void DeleteHandle(RhinoDoc doc, Session session)
        {
            HoverGetter v_getter = new HoverGetter(session);

            v_getter.SetCommandPrompt(L.STR("Pick handle to delete"));

            GetResult v_result = v_getter.Get();
            session.Active = null;

            if (v_result != GetResult.Point || v_getter.View() == null)
            {
                doc.Views.Redraw();
                return;
            }

            RhinoViewport   v_viewport = v_getter.View().ActiveViewport;
            Handle          v_picked   = HitGrip(session, v_viewport, v_getter.Point2d(), out _);

            // When no grip is within reach, the handle nearest along the curve is deleted instead,
            // so a click anywhere on the curve still deletes something.
            v_picked ??= NearestAlong(session, v_getter.Point());

            if (v_picked != null)
                session.Handles.Remove(v_picked);

            // The pipe is rebuilt even when nothing was removed, which also clears any wires left
            // from before.
            Rebuild(doc, session);
        }

        /// <summary>
        ///     The handle whose length along the curve is closest to a world point: the point is pulled to the curve first and then
        ///     measured along it.
        /// </summary>
        private static Handle NearestAlong(Session session, Point3d at)
        {
            if (!session.Spine.ClosestPoint(at, out double f_t))
                return null;

            // Handles are compared by arc length, not by parameter, so curves with uneven
            // parameterisation still give the nearest handle along the curve. Example: a pick at
            // length 30 with handles at 10 and 45 chooses the one at 45, which is 15 away.
            double f_length = LengthTo(session.Spine, f_t);
            Handle v_best = null;
            double f_gap  = double.MaxValue;

            foreach (Handle v_handle in session.Handles)
            {
                double f_at = System.Math.Abs(LengthTo(session.Spine, v_handle.T) - f_length);

                // On a tie, the handle met first in the list is kept.
                if (f_at >= f_gap)
                    continue;

                f_gap  = f_at;
                v_best = v_handle;
            }

            return v_best;
        }

        // ---------------------------------------------------------------------
        // The build
        // ---------------------------------------------------------------------

        /// <summary>
        ///     Puts the session back together after a handle has been moved, added or taken away: the wires come off, the pipe is
        ///     built afresh, and the viewport is repainted.
        /// </summary>
        private static void Rebuild(RhinoDoc doc, Session session)
        {
            session.Wires.Clear();
            // Build returns null when fewer than two handles survive. A null Pipe stops Enter from
            // finishing.
            session.Pipe = Build(session.Spine, session.Handles, session.Tangent, session.Tolerance);

            doc.Views.Redraw();
        }

        /// <summary>The point on a handle's rim - where the radius getter is aimed.</summary>
        private static Point3d RimOf(Session session, Handle handle)
        {
            return FrameAt(session.Spine, handle.T).PointAt(handle.Radius, 0);
        }

        /// <summary>
        ///     The handle whose grip is closest to the pointer on the screen, and which grip - rim or centre - it is.  Grip pixels
        ///     are counted on the screen rather than in world units so the targets stay the same size whatever the zoom.
        /// </summary>
        private static Handle HitGrip(Session session, RhinoViewport viewport, System.Drawing.Point screen, out Grip grip)
        {
            grip = Grip.Rim;
            Handle v_best = null;
            // The gap starts at the grip size, so only grips within 12 pixels can be hit. A closer
            // grip then tightens the gap for the ones after it.
            double f_gap  = GRIP_PIXELS;

            // A rim within reach wins over any centre.
            foreach (Handle v_handle in session.Handles)
            {
                double f_at = OnScreen(viewport, RimOf(session, v_handle), screen);

                if (f_at > f_gap)
                    continue;

                f_gap  = f_at;
                v_best = v_handle;
                grip   = Grip.Rim;
            }

            // The centre pass runs only when no rim was in reach, so a rim that overlaps a centre
            // always takes the click.
            if (v_best != null)
                return v_best;

            foreach (Handle v_handle in session.Handles)
            {
                double f_at = OnScreen(viewport, session.Spine.PointAt(v_handle.T), screen);

                if (f_at > f_gap)
                    continue;

                f_gap  = f_at;
                v_best = v_handle;
                grip   = Grip.Centre;
            }

            if (v_best != null)
                grip = Grip.Centre;

            return v_best;
        }

        /// <summary>The parameter on the curve under the pointer, if the curve passes within the grip distance of it.</summary>
        private static bool HitCurve(Curve spine, RhinoViewport viewport, System.Drawing.Point screen, out double t)
        {
            t = 0;

            // A ray is cast through the pixel, and the point on the curve nearest that ray is the
            // candidate.
            if (!viewport.GetFrustumLine(screen.X, screen.Y, out Line v_line))
                return false;

            if (!spine.ClosestPoints(new LineCurve(v_line), out Point3d v_on_spine, out _))
                return false;

            // The candidate counts only if it lands within the grip distance on the screen, so a
            // click in empty space never adds a handle.
            if (OnScreen(viewport, v_on_spine, screen) > GRIP_PIXELS)
                return false;

            return spine.ClosestPoint(v_on_spine, out t);
        }

        /// <summary>The distance between a world point and a screen one, in the client area's own pixels.</summary>
        private static double OnScreen(RhinoViewport viewport, Point3d world, System.Drawing.Point screen)
        {
            // WorldToClient gives client coordinates, which matches the window points the getters
            // pass in.
            Point2d v_client = viewport.WorldToClient(world);
            double  f_dx     = v_client.X - screen.X;
            double  f_dy     = v_client.Y - screen.Y;

            return System.Math.Sqrt(f_dx * f_dx + f_dy * f_dy);
        }

        /// <summary>Draws a dragged handle and the wires while the getter is still asking for the point to move it to.</summary>
        private static void DrawDragged(DisplayPipeline display, Session session, Handle handle)
        {
            foreach (Curve v_ring in session.Wires)
                display.DrawCurve(v_ring, WIRE);

            DrawHandle(display, session, handle, ACTIVE);
        }

        // ---------------------------------------------------------------------
        // Drawing a handle
        // ---------------------------------------------------------------------

        /// <summary>Its circle, its centre and the point on its rim - the parts a handle is picked by.</summary>
        private static void DrawHandle(DisplayPipeline display, Session session, Handle handle, Color color)
        {
            // The rim point uses the frame's X axis, the same point as RimOf, so what is drawn is
            // what HitGrip tests.
            Plane v_plane = FrameAt(session.Spine, handle.T);

            display.DrawCircle(new Circle(v_plane, handle.Radius), color, 2);
            display.DrawPoint(v_plane.Origin, PointStyle.RoundControlPoint, 6, color);
            display.DrawPoint(v_plane.PointAt(handle.Radius, 0), PointStyle.ControlPoint, 6, color);
        }

        /// <summary>
        ///     The profile the pipe is revolved from: each handle becomes a point with its radius on -X and its length along the
        ///     curve on Y, and a cubic is run through them.  A handle within a tolerance of another one along the curve is
        ///     dropped.  With Tangent on, the profile's ends run parallel to the axis.
        /// </summary>
        private static Curve Profile(Curve spine, List<Handle> v_handles, bool b_tangent, double tol)
        {
            // One point is nothing to run a curve through.
            if (v_handles.Count < 2)
                return null;

            List<Point3d> v_points = new List<Point3d>(v_handles.Count);

            foreach (Handle v_handle in v_handles)
                v_points.Add(new Point3d(-v_handle.Radius, LengthTo(spine, v_handle.T), 0));

            // Ordered along the curve, whatever order the handles were added in.
            v_points.Sort((Point3d one, Point3d other) => one.Y.CompareTo(other.Y));

            // The loop walks backwards so that RemoveAt does not shift points still to be checked.
            // Of any run of points closer than the tolerance, only the first is kept.
            for (int index = v_points.Count - 1; index > 0; index--)
            {
                if (v_points[index].Y - v_points[index - 1].Y < tol)
                    v_points.RemoveAt(index);
            }

            // After duplicates are dropped, two handles at the same spot can leave a single point,
            // so the count is checked again.
            if (v_points.Count < 2)
                return null;

            if (!b_tangent)
                return Curve.CreateInterpolatedCurve(v_points, 3, CurveKnotStyle.ChordSquareRoot);

            // The profile leaves and meets the end handles parallel to the axis.
            return Curve.CreateInterpolatedCurve(v_points, 3, CurveKnotStyle.ChordSquareRoot, Vector3d.YAxis, Vector3d.YAxis);
        }

        /// <summary>
        ///     The surface of revolution of the profile about the world Y axis, flowed from that axis onto the spine.
        /// </summary>
        private static Brep Build(Curve spine, List<Handle> v_handles, bool b_tangent, double tol)
        {
            if (Profile(spine, v_handles, b_tangent, tol) is not Curve v_profile)
                return null;

            // The axis is world Y through the origin. This is the axis the profile's -X radii are
            // measured from.
            RevSurface v_surface = RevSurface.Create(v_profile, new Line(Point3d.Origin, new Point3d(0, 1, 0)));

            if (v_surface == null)
                return null;

            Brep v_pipe = Brep.CreateFromSurface(v_surface);

            if (v_pipe == null)
                return null;

            // The revolved surface runs up world Y for the length of the spine; the flow bends it onto the spine.
            FlowSpaceMorph v_flow = new FlowSpaceMorph(new LineCurve(Point3d.Origin, new Point3d(0, spine.GetLength(), 0)), spine, false, false, false)
            {
                Tolerance = tol
            };

            // A failed morph gives no pipe at all, rather than an unbent one.
            if (!v_flow.Morph(v_pipe))
                return null;

            if (v_pipe.Faces.Count == 1)
            {
                // A single face is made periodic where that gives a valid result, so the seam is smooth.
                Surface v_periodic = Surface.CreatePeriodicSurface(v_pipe.Faces[0].UnderlyingSurface(), 0);
                Brep    v_closed   = v_periodic == null ? null : Brep.CreateFromSurface(v_periodic);

                if (v_closed != null && v_closed.IsValid)
                    v_pipe = v_closed;
            }

            return v_pipe;
        }

        /// <summary>
        ///     The preview wireframe: rings round the spine at even lengths, sized from the profile, and rails running down
        ///     between them.
        /// </summary>
        private static void Wire(Session session)
        {
            session.Wires.Clear();

            if (Profile(session.Spine, session.Handles, session.Tangent, session.Tolerance) is not Curve v_profile)
                return;

            // The profile sampled into a table of length along the spine against radius.
            const int v_positions = 200;
            // 200 evenly spaced profile parameters, turned into a table of length against radius.
            // The drag preview reads this table and never builds a brep.
            double[]  v_length    = new double[v_positions + 1];
            double[]  v_radius    = new double[v_positions + 1];

            for (int v_at = 0; v_at <= v_positions; v_at++)
            {
                Point3d v_point  = v_profile.PointAt(v_profile.Domain.ParameterAt((double) v_at / v_positions));

                v_length[v_at] = v_point.Y;
                // The sign is flipped back, because Profile stores the radius on -X.
                v_radius[v_at] = -v_point.X;
            }

            double v_start = v_length[0];
            double v_end   = v_length[v_positions];

            // A profile shorter than the tolerance gives no wires.
            if (v_end - v_start <= session.Tolerance)
                return;

            double[] v_parameters = new double[WIRE_RINGS + 1];
            double[] v_sizes      = new double[WIRE_RINGS + 1];

            for (int index = 0; index <= WIRE_RINGS; index++)
            {
                // Rings are spaced evenly by length between the first and last handles. Example:
                // handles at lengths 0 and 64 with 32 rings give a ring every 2 units.
                double f_distance = v_start + (v_end - v_start) * index / WIRE_RINGS;

                if (!session.Spine.LengthParameter(f_distance, out double f_t))
                    f_t = session.Spine.Domain.Max;

                v_parameters[index] = f_t;
                v_sizes[index]      = RadiusAt(v_length, v_radius, f_distance);
            }

            // Frames come from one GetPerpendicularFrames call so they do not twist from ring to
            // ring. If their count differs from the parameter count, the rings would not match up,
            // so no wires are drawn.
            Plane[] v_frames = session.Spine.GetPerpendicularFrames(v_parameters);

            if (v_frames == null || v_frames.Length != v_parameters.Length)
                return;

            List<Point3d>[] v_rails = new List<Point3d>[WIRE_RAILS];

            for (int side = 0; side < WIRE_RAILS; side++)
                v_rails[side] = new List<Point3d>(v_parameters.Length);

            for (int index = 0; index < v_parameters.Length; index++)
            {
                // An overshoot in the cubic can give a zero or negative radius. That ring is
                // skipped, and its rail points with it.
                if (v_sizes[index] <= 0)
                    continue;

                session.Wires.Add(new ArcCurve(new Circle(v_frames[index], v_sizes[index])));

                for (int side = 0; side < WIRE_RAILS; side++)
                {
                    double f_angle = 2 * System.Math.PI * side / WIRE_RAILS;

                    // Rail points are taken at fixed angles in each frame, so each rail runs along
                    // the same side of every ring.
                    v_rails[side].Add(v_frames[index].PointAt(v_sizes[index] * System.Math.Cos(f_angle), v_sizes[index] * System.Math.Sin(f_angle)));
                }
            }

            foreach (List<Point3d> v_rail in v_rails)
            {
                // A rail needs at least two points to become a polyline.
                if (v_rail.Count > 1)
                    session.Wires.Add(new PolylineCurve(v_rail));
            }
        }

        /// <summary>The radius at a length along the spine, interpolated from the sampled profile and held at its ends.</summary>
        private static double RadiusAt(double[] v_length, double[] v_radius, double f_s)
        {
            int v_last = v_length.Length - 1;

            // Lengths outside the table are held at the end radius, not extrapolated.
            if (f_s <= v_length[0])
                return v_radius[0];

            if (f_s >= v_length[v_last])
                return v_radius[v_last];

            // v_length rises with the index, so the first entry at or above f_s closes the
            // bracket. Example: lengths 10 and 20 with radii 2 and 4 give 3 at f_s 15.
            for (int index = 1; index <= v_last; index++)
            {
                if (v_length[index] < f_s)
                    continue;

                double v_span = v_length[index] - v_length[index - 1];
                // Two samples at the same length give a zero span, and the lower radius is used so
                // there is no division by zero.
                double v_part = v_span > 0 ? (f_s - v_length[index - 1]) / v_span : 0;

                return v_radius[index - 1] + (v_radius[index] - v_radius[index - 1]) * v_part;
            }

            return v_radius[v_last];
        }

        /// <summary>The curve's own length up to a parameter on it.</summary>
        private static double LengthTo(Curve spine, double t)
        {
            // Parameters at or below the start give 0. Parameters past the end are clamped, so the
            // result never exceeds the full length.
            if (t <= spine.Domain.Min)
                return 0;

            return spine.GetLength(new Interval(spine.Domain.Min, System.Math.Min(t, spine.Domain.Max)));
        }

        /// <summary>The curve's perpendicular frame at a parameter, falling back on the tangent where one cannot be had.</summary>
        private static Plane FrameAt(Curve spine, double t)
        {
            if (spine.PerpendicularFrameAt(t, out Plane v_frame))
                return v_frame;

            // The fallback plane is normal to the tangent, so handles are still drawn square to
            // the curve where no perpendicular frame can be made.
            return new Plane(spine.PointAt(t), spine.TangentAt(t));
        }

        private static double DefaultRadius(Curve spine)
        {
            double f_length = spine.GetLength();

            // A curve with no length gets a default radius of 1. Example: a curve 100 long gives a
            // default radius of 5.
            return f_length > 0 ? f_length / 20.0 : 1.0;
        }
    }
}
