// Stand-in for RhinoCommon's Rhino.DocObjects.RhinoObject: only the members this project calls.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public class RhinoObject
    {
        internal GeometryBase m_geometry;
        internal ObjectAttributes m_attributes;
        /// <summary>
        /// Sub-object selection, which RhinoCommon reports as 3 from IsSelected(true), is not kept
        /// here, so checkSubObjects changes nothing.
        /// </summary>
        internal int m_selected;         // 0 unselected, 1 selected, 2 selected persistently
        internal bool m_deleted;
        internal Mesh[] m_renderMeshes;
        static uint s_nextSerial = 1;

        protected RhinoObject() { RuntimeSerialNumber = s_nextSerial++; m_attributes = new ObjectAttributes(); }

        /// <summary>Makes the RhinoObject subclass that matches the geometry, as the document does on add.</summary>
        internal static RhinoObject Make(RhinoDoc doc, GeometryBase geometry, ObjectAttributes attributes, Guid id)
        {
            RhinoObject o;
            switch (geometry)
            {
                case ClippingPlaneSurface _: o = new ClippingPlaneObject(); break;
                case Curve _: o = new CurveObject(); break;
                case Brep _: o = new BrepObject(); break;
                case Extrusion _: o = new ExtrusionObject(); break;
                case Surface _: o = new SurfaceObject(); break;
                case Mesh _: o = new MeshObject(); break;
                case SubD _: o = new SubDObject(); break;
                case Point _: o = new PointObject(); break;
                case TextDot _: o = new TextDotObject(); break;
                case TextEntity _: o = new TextObject(); break;
                case Dimension _: o = new DimensionObject(); break;
                case InstanceReferenceGeometry _: o = new InstanceObject(); break;
                // Other geometry becomes a plain RhinoObject here, whereas Rhino makes a matching
                // subclass, such as HatchObject for a hatch.
                default: o = new RhinoObject(); break;
            }
            o.Document = doc;
            o.m_geometry = geometry;
            o.m_attributes = attributes?.Duplicate() ?? (doc != null ? doc.CreateDefaultAttributes() : new ObjectAttributes());
            o.Id = id;
            o.m_attributes.ObjectId = id;
            return o;
        }

        public Guid Id { get; internal set; }
        public uint RuntimeSerialNumber { get; }
        public RhinoDoc Document { get; internal set; }
        public GeometryBase Geometry => m_geometry;

        public ObjectAttributes Attributes
        {
            get => m_attributes;
            set { if (value != null) { m_attributes = value.Duplicate(); m_attributes.ObjectId = Id; } }
        }

        public virtual ObjectType ObjectType => ObjectTypeOf(m_geometry);

        internal static ObjectType ObjectTypeOf(GeometryBase g)
        {
            switch (g)
            {
                case null: return ObjectType.None;
                case ClippingPlaneSurface _: return ObjectType.ClipPlane;
                case Curve _: return ObjectType.Curve;
                case Brep _: return ObjectType.Brep;
                case Extrusion _: return ObjectType.Extrusion;
                case Surface _: return ObjectType.Surface;
                case Mesh _: return ObjectType.Mesh;
                case SubD _: return ObjectType.SubD;
                case Point _: return ObjectType.Point;
                case TextDot _: return ObjectType.TextDot;
                case TextEntity _: return ObjectType.Annotation;
                case Dimension _: return ObjectType.Annotation;
                case InstanceReferenceGeometry _: return ObjectType.InstanceReference;
                default: return g.ObjectType;
            }
        }

        /// <summary>The groups the object is in; null when it is in none.</summary>
        public int[] GetGroupList() => m_attributes.GetGroupList();

        public bool IsDeleted => m_deleted;
        public bool IsHidden => m_attributes.Mode == ObjectMode.Hidden || !m_attributes.Visible;
        public bool IsLocked => m_attributes.Mode == ObjectMode.Locked;
        public bool Visible => !IsHidden && !m_deleted;
        public bool IsInstanceDefinitionGeometry => m_attributes.Mode == ObjectMode.InstanceDefinitionObject;

        // ---- selection ----
        public int IsSelected(bool checkSubObjects) => m_selected;

        public int Select(bool on) => Select(on, true, true, false, false, false);
        public int Select(bool on, bool syncHighlight) => Select(on, syncHighlight, true, false, false, false);
        public int Select(bool on, bool syncHighlight, bool persistentSelect, bool ignoreGripsState, bool ignoreLayerLocking, bool ignoreLayerVisibility)
        {
            if (m_deleted) return 0;
            if (!on)
            {
                if (m_selected == 0) return 0;
                m_selected = 0;
                Document?.OnSelect(false);
                return 1;
            }
            if (IsHidden || IsLocked) return 0;
            var layer = Document?.Layers.FindIndex(m_attributes.LayerIndex);
            if (layer != null && ((!ignoreLayerVisibility && !layer.IsVisible) || (!ignoreLayerLocking && layer.IsLocked))) return 0;
            bool was = m_selected != 0;
            m_selected = persistentSelect ? 2 : 1;
            if (!was) Document?.OnSelect(true);
            return m_selected;
        }

        /// <summary>Writes back changes made to Attributes or to the geometry in place.</summary>
        public bool CommitChanges()
        {
            if (Document == null || m_deleted) return false;
            Document.Objects.CommitObject(this);
            return true;
        }

        // ---- grips: the stand-in shows no grips ----
        bool m_gripsOn;
        public bool GripsOn { get => m_gripsOn; set => m_gripsOn = value; }
        public GripObject[] GetGrips() => m_gripsOn ? new GripObject[0] : null;

        // ---- meshes ----
        public Mesh[] GetMeshes(MeshType meshType)
        {
            // meshType is not looked at: every type gets the same cached meshes, whereas Rhino
            // keeps render and analysis meshes apart.
            if (m_geometry is Mesh m) return new[] { m };
            return m_renderMeshes ?? new Mesh[0];
        }

        /// <summary>
        /// A fixed setting here, whereas Rhino gives the object's own or the document's render mesh
        /// settings.
        /// </summary>
        public MeshingParameters GetRenderMeshParameters() => MeshingParameters.FastRenderMesh;

        /// <summary>Meshes a Brep through Mesh.CreateFromBrep; other kinds give no mesh here.</summary>
        public int CreateMeshes(MeshType meshType, MeshingParameters parameters, bool ignoreCustomParameters)
        {
            // meshType and ignoreCustomParameters are ignored here.
            if (m_geometry is Mesh) return 1;
            Mesh[] made = null;
            if (m_geometry is Brep brep) made = Mesh.CreateFromBrep(brep, parameters ?? MeshingParameters.FastRenderMesh);
            m_renderMeshes = made != null && made.Length > 0 ? made : null;
            return m_renderMeshes?.Length ?? 0;
        }
    }
}
