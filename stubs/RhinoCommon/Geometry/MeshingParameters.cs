// Stand-in for RhinoCommon's Rhino.Geometry.MeshingParameters: only the members this project calls.
using System.Globalization;
using System.Linq;

namespace Rhino.Geometry
{
    /// <summary>The settings a mesher would read. Nothing here meshes; the values are only kept.</summary>
    public class MeshingParameters
    {
        public static MeshingParameters FastRenderMesh => new MeshingParameters { RelativeTolerance = 0.65, GridAngle = 0.34906585039886590, RefineGrid = false };
        public static MeshingParameters DefaultAnalysisMesh => new MeshingParameters { RelativeTolerance = 0.0, GridAngle = 0.34906585039886590, RefineGrid = true };

        public double Tolerance { get; set; }
        public double RelativeTolerance { get; set; }
        public double GridAngle { get; set; } = 0.34906585039886590;
        public bool RefineGrid { get; set; } = true;
        public bool JaggedSeams { get; set; }

        /// <summary>Every value in one string, so two sets of settings compare by their text.</summary>
        public string ToEncodedString() => string.Join(";", new object[] { Tolerance, RelativeTolerance, GridAngle, RefineGrid, JaggedSeams }
            .Select(o => System.Convert.ToString(o, CultureInfo.InvariantCulture)));

        public SubDDisplayParameters SubDDisplayParameters() => new SubDDisplayParameters();
    }
}
