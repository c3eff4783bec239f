// Stand-in for RhinoCommon's Rhino.Geometry.ClippingPlaneSurface: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    /// <summary>A clipping plane: its plane, the viewports it clips and the objects it takes part with.</summary>
    public class ClippingPlaneSurface : PlaneSurface
    {
        private List<Guid> m_viewportIds = new List<Guid>();
        private List<Guid> m_objectIds = new List<Guid>();
        private List<int> m_layerIndices = new List<int>();

        public ClippingPlaneSurface(Plane plane) { ClipPlane = plane; }

        public Plane ClipPlane { get; set; }
        public bool ParticipationListsEnabled { get; set; }
        public bool IsExclusionList { get; private set; }
        public double PlaneDepth { get; set; }
        public bool PlaneDepthEnabled { get; set; }

        public override Rhino.DocObjects.ObjectType ObjectType => Rhino.DocObjects.ObjectType.ClipPlane;

        public Guid[] ViewportIds() => m_viewportIds.ToArray();

        public bool AddClipViewportId(Guid viewportId)
        {
            if (viewportId == Guid.Empty || m_viewportIds.Contains(viewportId)) return false;
            m_viewportIds.Add(viewportId);
            return true;
        }

        public bool RemoveClipViewportId(Guid viewportId) => m_viewportIds.Remove(viewportId);

        public void SetClipParticipation(IEnumerable<Guid> objectIds, IEnumerable<int> layerIndices, bool isExclusionList)
        {
            m_objectIds = objectIds == null ? new List<Guid>() : objectIds.ToList();
            m_layerIndices = layerIndices == null ? new List<int>() : layerIndices.ToList();
            IsExclusionList = isExclusionList;
        }

        public void GetClipParticipation(out IEnumerable<Guid> objectIds, out IEnumerable<int> layerIndices, out bool isExclusionList)
        {
            objectIds = m_objectIds.ToArray();
            layerIndices = m_layerIndices.ToArray();
            isExclusionList = IsExclusionList;
        }

        public override GeometryBase Duplicate()
        {
            ClippingPlaneSurface copy = (ClippingPlaneSurface)base.Duplicate();
            copy.m_viewportIds = new List<Guid>(m_viewportIds);
            copy.m_objectIds = new List<Guid>(m_objectIds);
            copy.m_layerIndices = new List<int>(m_layerIndices);
            return copy;
        }

        public override bool Transform(Transform xform)
        {
            Plane p = ClipPlane;
            bool ok = p.Transform(xform);
            ClipPlane = p;
            return ok;
        }
    }
}
