// Stand-in for RhinoCommon's Rhino.DocObjects.ViewportInfo: a camera copied from a viewport.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public class ViewportInfo
    {
        public ViewportInfo(Rhino.Display.RhinoViewport rhinoViewport)
        {
            if (rhinoViewport == null) return;
            CameraLocation = rhinoViewport.CameraLocation;
            CameraDirection = rhinoViewport.CameraDirection;
            CameraUp = rhinoViewport.CameraUp;
        }

        public Point3d CameraLocation { get; private set; } = new Point3d(0, 0, 100);
        public Vector3d CameraDirection { get; private set; } = -Vector3d.ZAxis;
        public Vector3d CameraUp { get; private set; } = Vector3d.YAxis;

        public bool IsValidCamera => CameraLocation.IsValid && CameraDirection.IsValid && !CameraDirection.IsTiny()
            && !Vector3d.CrossProduct(CameraUp, CameraDirection).IsTiny();

        /// <summary>
        /// Changes nothing and always returns true, while RhinoCommon's ViewportInfo switches its
        /// projection to parallel here.
        /// </summary>
        public bool ChangeToParallelProjection(bool symmetricFrustum) => true;

        public bool SetCameraLocation(Point3d location) { if (!location.IsValid) return false; CameraLocation = location; return true; }
        public bool SetCameraDirection(Vector3d direction) { if (!direction.IsValid || direction.IsTiny()) return false; CameraDirection = direction; return true; }
        public bool SetCameraUp(Vector3d up) { if (!up.IsValid || up.IsTiny()) return false; CameraUp = up; return true; }
    }
}
