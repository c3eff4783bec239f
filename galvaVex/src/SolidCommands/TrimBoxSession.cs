/*
 * Clips a chosen set of document objects with six hidden clipping-plane objects built from the
 * faces of a TrimFrame, and undoes its changes when the session ends. The constructor records and
 * alters the display modes first, then enlists the targets, then builds the planes, because Build
 * reads _targets for each plane's participation list; Add and Drop follow the same
 * enlist-then-rebuild order. Each target's section source and each display mode's fill flags are
 * stored before being changed, so Dismiss and RestoreFills can put them back. Display modes that
 * appear later arrive through Notice and are applied on the next idle. Extract copies the part of
 * each target inside the box into new objects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace galvaVex.SolidCommands
{
    /// <summary>
    /// TrimBox session - keeps six hidden clipping planes, lets the chosen objects take part in
    /// them, and is torn down again when the session ends.
    ///
    /// Each plane is a ClippingPlaneSurface carrying a custom section style, so Fill / FillColor /
    /// Boundary are applied through that style and the display modes' clipping-fill attributes.
    ///
    /// The targets' SectionAttributesSource is switched to FromSectioner while they are in the
    /// session, and put back on End and when an object is dropped.
    /// </summary>
    internal class TrimBoxSession
    {
        private readonly RhinoDoc _doc;
        /// <summary>
        /// Target ids in enlistment order, kept unique by the Contains check in Enlist; Build
        /// passes this list to every plane as its participation list.
        /// </summary>
        private readonly List<Guid> _targets = new List<Guid>();
        /// <summary>
        /// Each target's SectionAttributesSource from before Enlist; Dismiss restores it and
        /// Extract gives it to the new objects.
        /// </summary>
        private readonly Dictionary<Guid, ObjectSectionAttributesSource> _sources = new Dictionary<Guid, ObjectSectionAttributesSource>();
        /// <summary>
        /// Original {ShowClippingFills, UseSectionStyles} of each touched display mode, at index 0
        /// and 1, read back by RestoreFills.
        /// </summary>
        private readonly Dictionary<Guid, bool[]> _modes = new Dictionary<Guid, bool[]>();
        /// <summary>
        /// Plane object ids, slot i built from ClipPlane(i); Guid.Empty marks an empty slot that
        /// Remove skips.
        /// </summary>
        private readonly Guid[] _planes = new Guid[6];
        /// <summary>
        /// Display-mode ids queued by Notice and drained by OnIdle; HashSet.Add returning false
        /// filters repeats.
        /// </summary>
        private readonly HashSet<Guid> _pending = new HashSet<Guid>();
        private bool _ended;
        private TrimFrame _box;

        public bool Fill { get; private set; }
        public Color FillColor { get; private set; }
        public bool Boundary { get; private set; }

        public TrimFrame Box { get { return _box; } }
        public RhinoDoc Document { get { return _doc; } }
        public bool Ended { get { return _ended; } }
        public IReadOnlyList<Guid> Targets { get { return _targets; } }

        public TrimBoxSession(RhinoDoc doc, TrimFrame box, IEnumerable<Guid> v_targets,
            bool b_fill, Color fill, bool b_boundary)
        {
            _doc = doc;
            _box = box;
            Fill = b_fill;
            FillColor = fill;
            Boundary = b_boundary;

            // Display modes are read before ApplyFills changes them, so the recorded flags are the
            // ones in place before the session.
            ShowFills();

            foreach (Guid id in v_targets)
                Enlist(id);

            // Build runs after every Enlist so the new planes' participation list holds all
            // targets.
            Build();
        }

        /// <summary>
        /// Move the existing planes to the new box rather than rebuilding them.
        /// </summary>
        public void MoveTo(TrimFrame box)
        {
            // Redraw is suspended across the six transforms and put back to its earlier state in
            // finally, even if a transform throws.
            bool l_on = _doc.Views.RedrawEnabled;
            _doc.Views.RedrawEnabled = false;
            try
            {
                for (int i = 0; i < 6; i++)
                {
                    Plane p0 = _box.ClipPlane(i);
                    Plane p1 = box.ClipPlane(i);

                    // A face whose origin and normal match within ZeroTolerance is skipped, so
                    // when only one face of the box moves, only that plane is transformed.
                    if (p0.Origin.EpsilonEquals(p1.Origin, RhinoMath.ZeroTolerance)
                        && p0.ZAxis.EpsilonEquals(p1.ZAxis, RhinoMath.ZeroTolerance))
                        continue;

                    _doc.Objects.Transform(_planes[i], Transform.PlaneToPlane(p0, p1), true);
                }
                // _box is replaced only after the loop, because every iteration reads the old
                // plane from _box.
                _box = box;
            }
            finally
            {
                _doc.Views.RedrawEnabled = l_on;
            }
        }

        private void Build()
        {
            // Removing first keeps a rebuild from leaving the previous six planes in the document.
            Remove();

            // Each plane clips only in the viewports listed on it, here the active viewport of
            // every model view at build time.
            List<Guid> l_views = new List<Guid>();
            foreach (RhinoView view in _doc.Views.GetViewList(ViewTypeFilter.Model))
                l_views.Add(view.ActiveViewportID);

            for (int i = 0; i < 6; i++)
            {
                ClippingPlaneSurface l_plane = new ClippingPlaneSurface(_box.ClipPlane(i));
                foreach (Guid v_view in l_views)
                    l_plane.AddClipViewportId(v_view);
                // The false argument makes the target list an inclusion list; with participation
                // lists enabled, only the targets are clipped.
                l_plane.SetClipParticipation(_targets, null, false);
                l_plane.ParticipationListsEnabled = true;

                ObjectAttributes l_attributes = _doc.CreateDefaultAttributes();
                l_attributes.Name = "TrimBox";
                l_attributes.Visible = false;
                // FromObject lets the plane's own custom section style, built by Style, set fill
                // and boundary.
                l_attributes.SectionAttributesSource = ObjectSectionAttributesSource.FromObject;
                l_attributes.SetCustomSectionStyle(Style());

                _planes[i] = _doc.Objects.Add(l_plane, l_attributes);
            }
        }

        private void Remove()
        {
            for (int i = 0; i < 6; i++)
            {
                if (_planes[i] == Guid.Empty) continue;

                // A plane the user already deleted is not found; its slot is cleared either way.
                RhinoObject found = _doc.Objects.FindId(_planes[i]);
                if (found != null)
                    _doc.Objects.Delete(found, true, true);

                _planes[i] = Guid.Empty;
            }
        }

        private SectionStyle Style()
        {
            // Fill false gives no background fill; the same FillColor is used for screen and
            // print.
            return new SectionStyle
            {
                BackgroundFillMode = Fill ? SectionBackgroundFillMode.SolidColor : SectionBackgroundFillMode.None,
                BackgroundFillColor = FillColor,
                BackgroundFillPrintColor = FillColor,
                BoundaryVisible = Boundary,
            };
        }

        /// <summary>Change the fill.</summary>
        public void SetFill(bool b_fill, Color color, bool b_boundary)
        {
            Fill = b_fill;
            FillColor = color;
            Boundary = b_boundary;

            // One style is built and applied to a duplicate of every plane's attributes; planes no
            // longer in the document are skipped.
            SectionStyle style = Style();
            foreach (Guid id in _planes)
            {
                RhinoObject found = _doc.Objects.FindId(id);
                if (found == null) continue;

                ObjectAttributes attributes = found.Attributes.Duplicate();
                attributes.SetCustomSectionStyle(style);
                _doc.Objects.ModifyAttributes(found, attributes, true);
            }

            // The display modes must also match the new Fill flag, otherwise the planes' fill
            // style would not show.
            ApplyFills();
        }

        /// <summary>
        /// Remember the clipping-fill settings of the display modes used by the model views, so
        /// they can be restored when the session ends, then apply the session's fill to them.
        /// </summary>
        private void ShowFills()
        {
            foreach (RhinoView view in _doc.Views.GetViewList(ViewTypeFilter.Model))
            {
                DisplayModeDescription mode = view.ActiveViewport.DisplayMode;
                // Several views sharing one display mode give one entry, and a mode already
                // recorded keeps its first reading.
                if (mode == null || _modes.ContainsKey(mode.Id)) continue;

                DisplayPipelineAttributes attributes = mode.DisplayAttributes;
                _modes[mode.Id] = new bool[] { attributes.ShowClippingFills, attributes.UseSectionStyles };
            }

            ApplyFills();
        }

        /// <summary>
        /// Queue a display mode not seen yet; it is taken over on the next idle.
        /// </summary>
        public void Notice(Guid mode_id)
        {
            // Ignored after End, for modes already recorded, and for modes already queued.
            if (_ended || _modes.ContainsKey(mode_id) || !_pending.Add(mode_id))
                return;

            // Removing before adding keeps exactly one Idle subscription however many times Notice
            // runs before the next idle.
            RhinoApp.Idle -= OnIdle;
            RhinoApp.Idle += OnIdle;
        }

        private void OnIdle(object sender, EventArgs e)
        {
            // Unsubscribing first makes each Notice batch handled once.
            RhinoApp.Idle -= OnIdle;
            if (_ended) return;

            foreach (Guid id in _pending)
            {
                DisplayModeDescription mode = DisplayModeDescription.GetDisplayMode(id);
                // A mode id that no longer resolves is dropped, and a mode recorded meanwhile
                // keeps its first reading.
                if (mode != null && !_modes.ContainsKey(id))
                    _modes[id] = new bool[] { mode.DisplayAttributes.ShowClippingFills, mode.DisplayAttributes.UseSectionStyles };
            }
            _pending.Clear();

            ApplyFills();
            _doc.Views.Redraw();
        }

        private void ApplyFills()
        {
            foreach (Guid id in _modes.Keys)
            {
                DisplayModeDescription mode = DisplayModeDescription.GetDisplayMode(id);
                if (mode == null) continue;
                DisplayPipelineAttributes attributes = mode.DisplayAttributes;
                // A mode already in the wanted state is left alone; e.g. Fill true with
                // ShowClippingFills true but UseSectionStyles false still gets updated.
                if (attributes.ShowClippingFills == Fill && attributes.UseSectionStyles) continue;

                attributes.ShowClippingFills = Fill;
                attributes.UseSectionStyles = true;
                DisplayModeDescription.UpdateDisplayMode(mode);
            }
        }

        private void RestoreFills()
        {
            foreach (KeyValuePair<Guid, bool[]> kv in _modes)
            {
                DisplayModeDescription mode = DisplayModeDescription.GetDisplayMode(kv.Key);
                if (mode == null) continue;
                DisplayPipelineAttributes attributes = mode.DisplayAttributes;
                if (attributes.ShowClippingFills == kv.Value[0] && attributes.UseSectionStyles == kv.Value[1]) continue;

                attributes.ShowClippingFills = kv.Value[0];
                attributes.UseSectionStyles = kv.Value[1];
                DisplayModeDescription.UpdateDisplayMode(mode);
            }
            // Clearing makes a second call restore nothing.
            _modes.Clear();
        }

        private void Enlist(Guid id)
        {
            // Duplicate ids and ids with no object are ignored.
            if (_targets.Contains(id)) return;

            RhinoObject found = _doc.Objects.FindId(id);
            if (found == null) return;

            _targets.Add(id);
            // The source is recorded even when it is already FromSectioner, so Dismiss and Extract
            // always find an entry for a target.
            _sources[id] = found.Attributes.SectionAttributesSource;

            if (found.Attributes.SectionAttributesSource == ObjectSectionAttributesSource.FromSectioner)
                return;

            ObjectAttributes attributes = found.Attributes.Duplicate();
            attributes.SectionAttributesSource = ObjectSectionAttributesSource.FromSectioner;
            _doc.Objects.ModifyAttributes(found, attributes, true);
        }

        private void Dismiss(Guid id)
        {
            // Only ids still in _targets go on, so dismissing twice does nothing.
            if (!_targets.Remove(id)) return;

            ObjectSectionAttributesSource found_source;
            if (!_sources.TryGetValue(id, out found_source)) return;
            _sources.Remove(id);

            RhinoObject found = _doc.Objects.FindId(id);
            // A deleted object, or one whose source already equals the stored value, is not
            // modified.
            if (found == null || found.Attributes.SectionAttributesSource == found_source) return;

            ObjectAttributes attributes = found.Attributes.Duplicate();
            attributes.SectionAttributesSource = found_source;
            _doc.Objects.ModifyAttributes(found, attributes, true);
        }

        public void Add(IEnumerable<Guid> v_ids)
        {
            foreach (Guid id in v_ids) Enlist(id);
            Build();
        }

        public void Drop(IEnumerable<Guid> v_ids)
        {
            // The ids are copied first because a caller may pass Targets itself, which Dismiss
            // shrinks while enumerating.
            foreach (Guid id in new List<Guid>(v_ids)) Dismiss(id);
            Build();
        }

        public bool Owns(Guid id)
        {
            return Array.IndexOf(_planes, id) >= 0;
        }

        /// <summary>
        /// Cut the target geometry to the box and add the result.
        /// Meshes are intersected with a box mesh; other geometry is converted to a Brep and
        /// intersected, trimmed, or kept whole when it lies inside the box.
        /// </summary>
        public List<Guid> Extract()
        {
            double tolerance = _doc.ModelAbsoluteTolerance;
            // The box is used as a Brep for solids and trimming, and as a one-face-per-side mesh
            // for mesh targets.
            Box box = _box.ToBox();
            Brep brep = box.ToBrep();
            Mesh mesh_box = Mesh.CreateFromBox(box, 1, 1, 1);
            List<Guid> v_made = new List<Guid>();

            foreach (Guid id in _targets)
            {
                RhinoObject found = _doc.Objects.FindId(id);
                if (found == null) continue;

                ObjectAttributes attributes = found.Attributes.Duplicate();
                // Copies leave all groups and get the target's source from before the session
                // instead of FromSectioner.
                attributes.RemoveFromAllGroups();
                attributes.SectionAttributesSource = _sources.ContainsKey(id)
                    ? _sources[id] : attributes.SectionAttributesSource;

                Mesh mesh = found.Geometry as Mesh;
                if (mesh != null)
                {
                    // A null result adds nothing; otherwise each resulting mesh becomes a new
                    // object.
                    Mesh[] cut = Mesh.CreateBooleanIntersection(new[] { mesh }, new[] { mesh_box });
                    if (cut != null)
                        foreach (Mesh part in cut)
                            Keep(_doc.Objects.AddMesh(part, attributes), v_made);
                }
                else
                {
                    Brep item = AsBrep(found.Geometry);
                    if (item == null) continue;

                    // Boolean intersection is tried only for solids; an empty or failed result
                    // falls back to trimming against the box.
                    Brep[] cut = item.IsSolid ? Brep.CreateBooleanIntersection(item, brep, tolerance) : null;
                    if (cut == null || cut.Length == 0)
                        cut = item.Trim(brep, tolerance);

                    // When both give nothing, the Brep is kept whole only if its bounding box lies
                    // inside the box, otherwise it is skipped as lying outside.
                    if (cut == null || cut.Length == 0)
                    {
                        if (!box.Contains(item.GetBoundingBox(true), false)) continue;
                        cut = new[] { item };
                    }

                    foreach (Brep part in cut)
                        Keep(_doc.Objects.AddBrep(part, attributes), v_made);
                }
            }

            return v_made;
        }

        private static void Keep(Guid id, List<Guid> v_made)
        {
            // A failed add returns Guid.Empty, which is left out of the result list.
            if (id != Guid.Empty) v_made.Add(id);
        }

        private static Brep AsBrep(GeometryBase geometry)
        {
            Brep brep = geometry as Brep;
            if (brep != null) return brep;
            Extrusion extrusion = geometry as Extrusion;
            if (extrusion != null) return extrusion.ToBrep();
            SubD subd = geometry as SubD;
            if (subd != null) return subd.ToBrep(SubDToBrepOptions.DefaultPacked);
            Surface surface = geometry as Surface;
            return surface == null ? null : Brep.CreateFromSurface(surface);
        }

        /// <summary>
        /// Restore everything - the planes, the target attributes and the display modes. Safe to call twice.
        /// </summary>
        public void End()
        {
            if (_ended) return;
            // Set before teardown so a second End returns at once and Notice and OnIdle stop
            // acting.
            _ended = true;
            RhinoApp.Idle -= OnIdle;

            _doc.Views.RedrawEnabled = false;
            try
            {
                // Planes go first, then targets get their section source back, then display modes
                // are restored; targets are copied because Dismiss removes them from the list.
                Remove();
                foreach (Guid id in new List<Guid>(_targets)) Dismiss(id);
                RestoreFills();
            }
            finally
            {
                _doc.Views.RedrawEnabled = true;
                _doc.Views.Redraw();
            }
        }
    }
}
