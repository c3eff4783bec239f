// Stand-in for RhinoCommon's Rhino.Geometry.ClippingPlaneSurface: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    /// <summary>A clipping plane: a plane surface, the viewports it clips and the objects it takes part with.</summary>
    public class ClippingPlaneSurface : PlaneSurface
    {
        internal List<Guid> m_viewportIds = new List<Guid>();
        internal List<Guid> m_objectIds = new List<Guid>();
        internal List<int> m_layerIndices = new List<int>();

        public ClippingPlaneSurface(Plane plane) : base(plane, new Interval(-1.0, 1.0), new Interval(-1.0, 1.0)) { }

        public bool ParticipationListsEnabled { get; set; }

        public override Rhino.DocObjects.ObjectType ObjectType => Rhino.DocObjects.ObjectType.ClipPlane;

        public bool AddClipViewportId(Guid viewportId)
        {
            if (viewportId == Guid.Empty || m_viewportIds.Contains(viewportId)) return false;
            m_viewportIds.Add(viewportId);
            return true;
        }

        /// <summary>
        /// isExclusionList is ignored, so the stored object and layer lists carry no inclusion or
        /// exclusion sense, unlike RhinoCommon, which records which kind of list was set.
        /// </summary>
        public void SetClipParticipation(IEnumerable<Guid> objectIds, IEnumerable<int> layerIndices, bool isExclusionList)
        {
            m_objectIds = objectIds == null ? new List<Guid>() : objectIds.ToList();
            m_layerIndices = layerIndices == null ? new List<int>() : layerIndices.ToList();
        }

        public override GeometryBase Duplicate()
        {
            ClippingPlaneSurface copy = (ClippingPlaneSurface)base.Duplicate();
            copy.m_viewportIds = new List<Guid>(m_viewportIds);
            copy.m_objectIds = new List<Guid>(m_objectIds);
            copy.m_layerIndices = new List<int>(m_layerIndices);
            return copy;
        }
    }
}
