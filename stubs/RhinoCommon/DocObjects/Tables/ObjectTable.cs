// Stand-in for RhinoCommon's Rhino.DocObjects.Tables.ObjectTable: only the members this project calls; objects live in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
    public sealed class ObjectTable : IEnumerable<RhinoObject>
    {
        readonly List<RhinoObject> m_list = new List<RhinoObject>();           // live objects, in order of adding
        readonly Dictionary<Guid, RhinoObject> m_byId = new Dictionary<Guid, RhinoObject>();
        readonly Dictionary<Guid, RhinoObject> m_deleted = new Dictionary<Guid, RhinoObject>();
        RhinoObject m_mostRecent;

        internal ObjectTable(RhinoDoc doc) { Document = doc; }

        public RhinoDoc Document { get; }
        public int Count => m_list.Count;

        // ---------------------------------------------------------------- finding

        public RhinoObject Find(Guid objectId) => objectId != Guid.Empty && m_byId.TryGetValue(objectId, out var o) ? o : null;
        public RhinoObject FindId(Guid id) => Find(id);
        public RhinoObject Find(uint runtimeSerialNumber) => m_list.FirstOrDefault(o => o.RuntimeSerialNumber == runtimeSerialNumber);
        public RhinoObject MostRecentObject() => m_mostRecent != null && !m_mostRecent.IsDeleted ? m_mostRecent : m_list.LastOrDefault();

        public RhinoObject[] FindByLayer(Layer layer) => layer == null ? new RhinoObject[0] : m_list.Where(o => o.Attributes.LayerIndex == layer.Index).ToArray();
        public IEnumerable<RhinoObject> GetObjectList(ObjectType typeFilter)
            => GetObjectList(new ObjectEnumeratorSettings { ObjectTypeFilter = typeFilter });

        public IEnumerable<RhinoObject> GetObjectList(ObjectEnumeratorSettings settings)
        {
            settings = settings ?? new ObjectEnumeratorSettings();
            var source = settings.DeletedObjects ? m_list.Concat(m_deleted.Values) : m_list;
            var result = new List<RhinoObject>();
            foreach (var o in source)
                if (settings.Accepts(o, Document)) result.Add(o);
            return result;
        }

        /// <summary>
        /// Both flags are ignored, so every selected object in the table is returned, unlike
        /// RhinoCommon, where lights and grips come back only when their flag is true.
        /// </summary>
        public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips)
            => m_list.Where(o => o.m_selected != 0).ToArray();


        public IEnumerator<RhinoObject> GetEnumerator() => ((IEnumerable<RhinoObject>)m_list.ToArray()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        // ---------------------------------------------------------------- adding

        /// <summary>Adds a copy of the geometry with a new id; raises AddRhinoObject.</summary>
        public Guid Add(GeometryBase geometry) => Add(geometry, null);
        public Guid Add(GeometryBase geometry, ObjectAttributes attributes) => AddCopy(geometry, attributes);

        internal Guid AddCopy(GeometryBase geometry, ObjectAttributes attributes)
        {
            if (geometry == null) return Guid.Empty;
            return AddOwned(geometry.Duplicate(), attributes)?.Id ?? Guid.Empty;
        }

        /// <summary>Adds geometry the table may keep as it is.</summary>
        internal RhinoObject AddOwned(GeometryBase geometry, ObjectAttributes attributes, Guid? id = null)
        {
            if (geometry == null) return null;
            Guid newId = id ?? Guid.Empty;
            if (newId == Guid.Empty && attributes != null && attributes.ObjectId != Guid.Empty && !m_byId.ContainsKey(attributes.ObjectId) && !m_deleted.ContainsKey(attributes.ObjectId))
                newId = attributes.ObjectId;
            if (newId == Guid.Empty) newId = Guid.NewGuid();
            var o = RhinoObject.Make(Document, geometry, attributes, newId);
            Insert(o);
            Document.OnAdd(o);
            return o;
        }

        /// <summary>Adds an object made elsewhere (a detail, a grip owner...); it gets a new id when it has none.</summary>
        public Guid AddRhinoObject(RhinoObject rhinoObject)
        {
            if (rhinoObject == null) return Guid.Empty;
            if (rhinoObject.Id == Guid.Empty || m_byId.ContainsKey(rhinoObject.Id)) rhinoObject.Id = Guid.NewGuid();
            rhinoObject.Document = Document;
            rhinoObject.m_attributes.ObjectId = rhinoObject.Id;
            rhinoObject.m_deleted = false;
            Insert(rhinoObject);
            Document.OnAdd(rhinoObject);
            return rhinoObject.Id;
        }

        void Insert(RhinoObject o)
        {
            m_list.Add(o);
            m_byId[o.Id] = o;
            m_mostRecent = o;
        }

        public Guid AddPoint(Point3d point) => AddPoint(point, null);
        public Guid AddPoint(Point3d point, ObjectAttributes attributes) => point.IsValid ? AddOwned(new Point(point), attributes)?.Id ?? Guid.Empty : Guid.Empty;

        public Guid AddLine(Point3d from, Point3d to) => AddLine(from, to, null);
        public Guid AddLine(Point3d from, Point3d to, ObjectAttributes attributes)
        {
            var line = new Line(from, to);
            return line.IsValid ? AddOwned(new LineCurve(line), attributes)?.Id ?? Guid.Empty : Guid.Empty;
        }
        public Guid AddLine(Line line) => AddLine(line.From, line.To, null);

        public Guid AddPolyline(IEnumerable<Point3d> points)
        {
            if (points == null) return Guid.Empty;
            var pl = new Polyline(points);
            return pl.Count >= 2 ? AddOwned(new PolylineCurve(pl), null)?.Id ?? Guid.Empty : Guid.Empty;
        }

        public Guid AddCircle(Circle circle) => AddCircle(circle, null);
        public Guid AddCircle(Circle circle, ObjectAttributes attributes) => circle.IsValid ? AddOwned(new ArcCurve(circle), attributes)?.Id ?? Guid.Empty : Guid.Empty;

        public Guid AddCurve(Curve curve) => AddCopy(curve, null);
        public Guid AddCurve(Curve curve, ObjectAttributes attributes) => AddCopy(curve, attributes);

        public Guid AddSurface(Surface surface) => AddCopy(surface, null);
        public Guid AddSurface(Surface surface, ObjectAttributes attributes) => AddCopy(surface, attributes);

        public Guid AddBrep(Brep brep) => AddCopy(brep, null);
        public Guid AddBrep(Brep brep, ObjectAttributes attributes) => AddCopy(brep, attributes);


        public Guid AddMesh(Mesh mesh) => AddCopy(mesh, null);
        public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => AddCopy(mesh, attributes);


        public Guid AddTextDot(string text, Point3d location) => AddTextDot(text, location, null);
        public Guid AddTextDot(string text, Point3d location, ObjectAttributes attributes) => AddOwned(new TextDot(text, location), attributes)?.Id ?? Guid.Empty;
        public Guid AddTextDot(TextDot dot, ObjectAttributes attributes) => AddCopy(dot, attributes);

        public Guid AddText(TextEntity text) => AddCopy(text, null);

        public Guid AddLinearDimension(LinearDimension dimension) => AddCopy(dimension, null);
        public Guid AddLinearDimension(LinearDimension dimension, ObjectAttributes attributes) => AddCopy(dimension, attributes);

        public Guid AddClippingPlane(Plane plane, double uMagnitude, double vMagnitude, Guid clippedViewportId)
            => AddClippingPlane(plane, uMagnitude, vMagnitude, new[] { clippedViewportId });
        public Guid AddClippingPlane(Plane plane, double uMagnitude, double vMagnitude, IEnumerable<Guid> clippedViewportIds)
        {
            if (!plane.IsValid || uMagnitude <= 0.0 || vMagnitude <= 0.0 || clippedViewportIds == null) return Guid.Empty;
            var clip = new ClippingPlaneSurface(plane);
            clip.SetDomain(0, new Interval(-uMagnitude, uMagnitude));
            clip.SetDomain(1, new Interval(-vMagnitude, vMagnitude));
            foreach (Guid id in clippedViewportIds) clip.AddClipViewportId(id);
            return AddOwned(clip, null)?.Id ?? Guid.Empty;
        }

        /// <summary>A picture frame is a plane surface of the given size here (no image material is made).</summary>
        public Guid AddPictureFrame(Plane plane, string texturePath, bool asMesh, double width, double height, bool selfIllumination, bool embedBitmap)
        {
            if (!plane.IsValid || string.IsNullOrEmpty(texturePath)) return Guid.Empty;
            if (width <= 0.0) width = 1.0;
            if (height <= 0.0) height = 1.0;
            // asMesh is ignored, so the frame is always a PlaneSurface, unlike RhinoCommon, which
            // builds a mesh when it is true.
            var frame = new PlaneSurface(plane, new Interval(0.0, width), new Interval(0.0, height));
            var attributes = Document.CreateDefaultAttributes();
            attributes.Name = System.IO.Path.GetFileNameWithoutExtension(texturePath);
            return AddOwned(frame, attributes)?.Id ?? Guid.Empty;
        }

        /// <summary>Places a block instance of the definition at the given index.</summary>
        public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform) => AddInstanceObject(instanceDefinitionIndex, instanceXform, null);
        public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform, ObjectAttributes attributes)
        {
            var idef = Document.InstanceDefinitions.FindIndex(instanceDefinitionIndex);
            if (idef == null || idef.IsDeleted || !instanceXform.IsValid) return Guid.Empty;
            return AddOwned(new InstanceReferenceGeometry(idef.Id, instanceXform), attributes)?.Id ?? Guid.Empty;
        }

        /// <summary>Adds the definition's pieces, transformed by the instance, as loose objects.</summary>
        public Guid[] AddExplodedInstancePieces(InstanceObject instance, bool explodeNestedInstances, bool deleteInstance)
        {
            if (instance == null || instance.IsDeleted) return new Guid[0];
            var ids = new List<Guid>();
            Explode(instance.InstanceDefinition, instance.InstanceXform, explodeNestedInstances, ids, 0);
            if (deleteInstance) Delete(instance, true, true);
            return ids.ToArray();
        }

        void Explode(InstanceDefinition idef, Transform xform, bool nested, List<Guid> ids, int depth)
        {
            if (idef == null || depth > 32) return;
            foreach (RhinoObject piece in idef.GetObjects())
            {
                if (nested && piece is InstanceObject inner)
                {
                    Explode(inner.InstanceDefinition, xform * inner.InstanceXform, true, ids, depth + 1);
                    continue;
                }
                GeometryBase g = piece.Geometry?.Duplicate();
                if (g == null) continue;
                g.Transform(xform);
                var attributes = piece.Attributes.Duplicate();
                attributes.Mode = ObjectMode.Normal;
                attributes.ObjectId = Guid.Empty;
                var o = AddOwned(g, attributes);
                if (o != null) ids.Add(o.Id);
            }
        }

        // ---------------------------------------------------------------- deleting

        public bool Delete(RhinoObject obj, bool quiet) => Delete(obj, quiet, false);
        public bool Delete(RhinoObject obj, bool quiet, bool ignoreModes)
        {
            if (obj == null || obj.IsDeleted || !ReferenceEquals(Find(obj.Id), obj)) return false;
            if (!ignoreModes && obj.IsLocked) return false;
            bool wasSelected = obj.m_selected != 0;
            obj.m_selected = 0;
            Remove(obj);
            obj.m_deleted = true;
            m_deleted[obj.Id] = obj;
            if (wasSelected) Document.OnSelect(false);
            Document.OnDelete(obj);
            return true;
        }
        public bool Delete(Guid objectId, bool quiet) => Delete(Find(objectId), quiet, false);
        public bool Delete(ObjRef objref, bool quiet) => objref != null && Delete(objref.Object(), quiet, false);

        void Remove(RhinoObject obj)
        {
            m_list.Remove(obj);
            if (m_byId.TryGetValue(obj.Id, out var live) && ReferenceEquals(live, obj)) m_byId.Remove(obj.Id);
        }

        // ---------------------------------------------------------------- replacing

        /// <summary>Puts a new object with the same id and attributes in place of the old one; raises ReplaceRhinoObject.</summary>
        internal bool ReplaceGeometry(Guid objectId, GeometryBase newGeometry, bool ignoreModes, bool copy)
        {
            var old = Find(objectId);
            if (old == null || newGeometry == null) return false;
            if (!ignoreModes && old.IsLocked) return false;
            var geometry = copy ? newGeometry.Duplicate() : newGeometry;
            var fresh = RhinoObject.Make(Document, geometry, old.m_attributes, old.Id);
            fresh.m_selected = old.m_selected;
            fresh.GripsOn = false;
            int at = m_list.IndexOf(old);
            m_list[at] = fresh;
            m_byId[old.Id] = fresh;
            old.m_deleted = true;
            old.m_selected = 0;
            if (ReferenceEquals(m_mostRecent, old)) m_mostRecent = fresh;
            Document.OnReplace(old, fresh);
            return true;
        }

        public bool Replace(Guid objectId, GeometryBase geometry, bool ignoreModes) => ReplaceGeometry(objectId, geometry, ignoreModes, true);
        public bool Replace(Guid objectId, Curve curve) => ReplaceGeometry(objectId, curve, false, true);
        public bool Replace(ObjRef objref, Curve curve) => objref != null && Replace(objref.ObjectId, curve);
        public bool Replace(Guid objectId, Surface surface) => ReplaceGeometry(objectId, surface, false, true);
        public bool Replace(ObjRef objref, Surface surface) => objref != null && Replace(objref.ObjectId, surface);
        public bool Replace(Guid objectId, Brep brep) => ReplaceGeometry(objectId, brep, false, true);
        public bool Replace(ObjRef objref, Extrusion extrusion) => objref != null && ReplaceGeometry(objref.ObjectId, extrusion, false, true);
        public bool Replace(Guid objectId, TextDot dot) => ReplaceGeometry(objectId, dot, false, true);
        public bool Replace(Guid objectId, TextEntity text) => ReplaceGeometry(objectId, text, false, true);
        public bool Replace(Guid objectId, Point3d point) => ReplaceGeometry(objectId, new Point(point), false, false);

        /// <summary>Replaces the object with itself after its attributes or geometry changed in place.</summary>
        internal void CommitObject(RhinoObject obj)
        {
            if (obj == null || !ReferenceEquals(Find(obj.Id), obj)) return;
            Document.OnModifyAttributes(obj);
        }

        // ---------------------------------------------------------------- transforming

        /// <summary>Transforms a copy of the geometry; replaces the original (same id) or adds the copy as a new object.</summary>
        public Guid Transform(Guid objectId, Transform xform, bool deleteOriginal)
        {
            var obj = Find(objectId);
            if (obj == null || obj.Geometry == null || !xform.IsValid) return Guid.Empty;
            if (deleteOriginal && obj.IsLocked) return Guid.Empty;
            GeometryBase g = obj.Geometry.Duplicate();
            if (g == null || !g.Transform(xform)) return Guid.Empty;
            if (deleteOriginal)
                return ReplaceGeometry(objectId, g, false, false) ? objectId : Guid.Empty;
            var attributes = obj.m_attributes.Duplicate();
            attributes.ObjectId = Guid.Empty;
            return AddOwned(g, attributes)?.Id ?? Guid.Empty;
        }
        public Guid Transform(RhinoObject obj, Transform xform, bool deleteOriginal) => obj == null ? Guid.Empty : Transform(obj.Id, xform, deleteOriginal);
        public Guid Transform(ObjRef objref, Transform xform, bool deleteOriginal) => objref == null ? Guid.Empty : Transform(objref.ObjectId, xform, deleteOriginal);


        /// <summary>Grips are not edited here: the owner stays as it is and is returned.</summary>
        public RhinoObject GripUpdate(RhinoObject obj, bool deleteOriginal) => obj;

        // ---------------------------------------------------------------- attributes and modes

        public bool ModifyAttributes(RhinoObject obj, ObjectAttributes newAttributes, bool quiet)
        {
            if (obj == null || newAttributes == null || obj.IsDeleted) return false;
            bool idefPiece = obj.IsInstanceDefinitionGeometry && ReferenceEquals(obj.Document, Document);
            if (!idefPiece && !ReferenceEquals(Find(obj.Id), obj)) return false;
            var fresh = newAttributes.Duplicate();
            fresh.ObjectId = obj.Id;
            if (idefPiece) fresh.Mode = ObjectMode.InstanceDefinitionObject;
            obj.m_attributes = fresh;
            if (obj.IsHidden || obj.IsLocked) Unselect(obj);
            Document.OnModifyAttributes(obj);
            return true;
        }

        /// <summary>
        /// ignoreLayerMode is not used, so the layer's own state never blocks the change here,
        /// unlike RhinoCommon, where this flag decides whether the layer's mode is taken into
        /// account.
        /// </summary>
        bool SetMode(RhinoObject obj, ObjectMode mode, bool ignoreLayerMode)
        {
            if (obj == null || obj.IsDeleted) return false;
            var attributes = obj.m_attributes.Duplicate();
            attributes.Mode = mode;
            return ModifyAttributes(obj, attributes, true);
        }

        public bool Lock(Guid objectId, bool ignoreLayerMode) => SetMode(Find(objectId), ObjectMode.Locked, ignoreLayerMode);
        public bool Unlock(Guid objectId, bool ignoreLayerMode) { var o = Find(objectId); return o != null && o.IsLocked && SetMode(o, ObjectMode.Normal, ignoreLayerMode); }
        public bool Hide(RhinoObject obj, bool ignoreLayerMode) => SetMode(obj, ObjectMode.Hidden, ignoreLayerMode);

        // ---------------------------------------------------------------- selection

        public bool Select(Guid objectId) => Select(objectId, true, true);
        public bool Select(Guid objectId, bool select) => Select(objectId, select, true);
        public bool Select(Guid objectId, bool select, bool syncHighlight)
        {
            var o = Find(objectId);
            if (o == null) return false;
            if (!select) return o.Select(false, syncHighlight) >= 0 && o.m_selected == 0;
            return o.Select(true, syncHighlight, true, false, false, false) != 0;
        }
        public int Select(IEnumerable<Guid> objectIds)
        {
            int n = 0;
            if (objectIds != null) foreach (Guid id in objectIds) if (Select(id, true)) n++;
            return n;
        }

        void Unselect(RhinoObject o)
        {
            if (o.m_selected == 0) return;
            o.m_selected = 0;
            Document.OnSelect(false);
        }

        /// <summary>Unselects everything; raises DeselectAllObjects when something was selected.</summary>
        public int UnselectAll()
        {
            int n = 0;
            foreach (var o in m_list)
            {
                if (o.m_selected == 0) continue;
                o.m_selected = 0;
                n++;
            }
            if (n > 0) Document.OnDeselectAll();
            return n;
        }

    }
}
