// Stand-in for RhinoCommon's Rhino.RhinoDoc: the view and render members, whose types the display part provides.
using Rhino.DocObjects.Tables;
using Rhino.Render;

namespace Rhino
{
    public partial class RhinoDoc
    {
        ViewTable m_views;
        RenderSettings m_renderSettings;
        RenderMaterialTable m_renderMaterials;
        RenderEnvironmentTable m_renderEnvironments;
        RenderTextureTable m_renderTextures;
        GroundPlane m_groundPlane;
        ICurrentEnvironment m_currentEnvironment;

        public ViewTable Views => m_views ?? (m_views = new ViewTable(this));

        public RenderSettings RenderSettings
        {
            get => m_renderSettings ?? (m_renderSettings = new RenderSettings());
            set { if (value != null) m_renderSettings = value; }
        }

        public RenderMaterialTable RenderMaterials => m_renderMaterials ?? (m_renderMaterials = new RenderMaterialTable(this));
        public RenderEnvironmentTable RenderEnvironments => m_renderEnvironments ?? (m_renderEnvironments = new RenderEnvironmentTable(this));
        public RenderTextureTable RenderTextures => m_renderTextures ?? (m_renderTextures = new RenderTextureTable(this));
        public GroundPlane GroundPlane => m_groundPlane ?? (m_groundPlane = new GroundPlane());
        public ICurrentEnvironment CurrentEnvironment
            => m_currentEnvironment ?? (m_currentEnvironment = new Rhino.Render.CurrentEnvironment(() => RenderSettings, () => RenderEnvironments));

        /// <summary>
        /// This stub gives the same shared default analysis settings for every document;
        /// RhinoCommon gives the analysis meshing parameters kept with this document.
        /// </summary>
        public Rhino.Geometry.MeshingParameters GetAnalysisMeshingParameters() => Rhino.Geometry.MeshingParameters.DefaultAnalysisMesh;
    }
}
