// Stand-in for RhinoCommon's Rhino.Geometry.Silhouette and SilhouetteType: only the members this project calls.
// Silhouettes need the kernel: Compute answers null.
namespace Rhino.Geometry
{
    [System.Flags]
    public enum SilhouetteType { None = 0, Projecting = 1, TangentProjects = 2, Tangent = 4, Crease = 8, Boundary = 16, NonSilhouetteCrease = 32, NonSilhouetteTangent = 64, NonSilhouetteSeam = 128, SectionCut = 256, MiscellaneousFeature = 512, DraftCurve = 1024 }

    public class Silhouette
    {
        public Curve Curve { get; private set; }

        public static Silhouette[] Compute(GeometryBase geometry, SilhouetteType silhouetteType, Rhino.DocObjects.ViewportInfo viewport, double tolerance, double angleToleranceRadians) => null;
    }
}
