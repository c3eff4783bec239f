// Stand-in for RhinoCommon's Rhino.Display.RhinoViewport: only the members this project calls.
// The camera is plain maths: a location, a target and an up vector; a parallel frustum keeps its
// half height in world units, a perspective one a 35 mm lens length (12 mm on the short side).
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    public class RhinoViewport
    {
        const double DEFAULT_DISTANCE = 1000.0;
        Point3d m_location;
        Point3d m_target;
        Vector3d m_up;
        bool m_parallel;
        double m_halfHeight = 37.5;
        double m_lens = 50.0;
        Size m_size = new Size(800, 600);
        Plane m_cplane = Plane.WorldXY;
        Guid m_modeId;
        readonly Dictionary<string, string> m_userStrings = new Dictionary<string, string>();

        /// <summary>A free viewport, as a detail or a test would make: a Top view.</summary>
        public RhinoViewport() : this(DefinedViewportProjection.Top) { }

        internal RhinoViewport(DefinedViewportProjection projection)
        {
            Id = Guid.NewGuid();
            m_modeId = DisplayModeDescription.WireframeId;
            SetProjection(projection, null, false);
        }

        internal static RhinoViewport ForPage(string name)
        {
            var vp = new RhinoViewport(DefinedViewportProjection.Top) { Name = name };
            return vp;
        }

        public Guid Id { get; }
        public string Name { get; set; }

        // ---- size -----------------------------------------------------------------------------
        public Size Size
        {
            get => m_size;
            set { if (value.Width > 0 && value.Height > 0) m_size = value; }
        }
        double Aspect => m_size.Height > 0 ? (double)m_size.Width / m_size.Height : 1.0;

        // ---- display ----------------------------------------------------------------------------
        public DisplayModeDescription DisplayMode
        {
            get => DisplayModeDescription.GetDisplayMode(m_modeId);
            set { if (value != null) m_modeId = value.Id; }
        }
        public bool ConstructionGridVisible { get; set; } = true;
        public bool ConstructionAxesVisible { get; set; } = true;
        public bool WorldAxesVisible { get; set; } = true;

        // ---- construction plane -----------------------------------------------------------------
        public Plane ConstructionPlane() => m_cplane;
        public void SetConstructionPlane(Plane plane) { if (plane.IsValid) m_cplane = plane; }

        // ---- user strings -----------------------------------------------------------------------
        public bool SetUserString(string key, string value)
        {
            if (key == null) return false;
            if (value == null) m_userStrings.Remove(key); else m_userStrings[key] = value;
            return true;
        }
        public string GetUserString(string key) => key != null && m_userStrings.TryGetValue(key, out var s) ? s : null;

        // ---- projection -------------------------------------------------------------------------
        public bool IsParallelProjection => m_parallel;

        /// <summary>
        /// symmetricFrustum is ignored here, and GetFrustum always gives a frustum centred on the
        /// camera direction, whereas in RhinoCommon this flag decides whether the new frustum is
        /// made symmetric.
        /// </summary>
        public bool ChangeToParallelProjection(bool symmetricFrustum)
        {
            if (!m_parallel)
            {
                // Keep the target's apparent size: half height at the target distance.
                m_halfHeight = TargetDistance * HalfMinTan() * (Aspect >= 1.0 ? 1.0 : 1.0 / Aspect);
                m_parallel = true;
            }
            return true;
        }

        public bool ChangeToPerspectiveProjection(bool symmetricFrustum, double lensLength)
        {
            if (lensLength > 0) m_lens = lensLength;
            m_parallel = false;
            return true;
        }

        /// <summary>Sets a standard view (Top, Front, ... Perspective); the name follows when asked.</summary>
        public bool SetProjection(DefinedViewportProjection projection, string viewName, bool updateConstructionPlane)
        {
            Vector3d dir, up;
            Plane cplane;
            bool parallel = true;
            switch (projection)
            {
                case DefinedViewportProjection.Bottom:
                    dir = Vector3d.ZAxis; up = Vector3d.YAxis; cplane = new Plane(Point3d.Origin, Vector3d.XAxis, -Vector3d.YAxis); break;
                case DefinedViewportProjection.Front:
                    dir = Vector3d.YAxis; up = Vector3d.ZAxis; cplane = new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.ZAxis); break;
                case DefinedViewportProjection.Back:
                    dir = -Vector3d.YAxis; up = Vector3d.ZAxis; cplane = new Plane(Point3d.Origin, -Vector3d.XAxis, Vector3d.ZAxis); break;
                case DefinedViewportProjection.Right:
                    dir = -Vector3d.XAxis; up = Vector3d.ZAxis; cplane = new Plane(Point3d.Origin, Vector3d.YAxis, Vector3d.ZAxis); break;
                case DefinedViewportProjection.Left:
                    dir = Vector3d.XAxis; up = Vector3d.ZAxis; cplane = new Plane(Point3d.Origin, -Vector3d.YAxis, Vector3d.ZAxis); break;
                case DefinedViewportProjection.Perspective:
                case DefinedViewportProjection.TwoPointPerspective:
                    dir = new Vector3d(-0.6, 0.8, -0.5); up = Vector3d.ZAxis; cplane = Plane.WorldXY; parallel = false; break;
                case DefinedViewportProjection.None:
                    return false;
                default:
                    dir = -Vector3d.ZAxis; up = Vector3d.YAxis; cplane = Plane.WorldXY; break;
            }
            dir.Unitize();
            m_target = Point3d.Origin;
            double dist = parallel ? DEFAULT_DISTANCE : 150.0;
            m_location = m_target - dir * dist;
            m_up = up;
            m_parallel = parallel;
            m_halfHeight = 37.5;
            m_lens = 50.0;
            if (updateConstructionPlane || Name == null) m_cplane = cplane;
            if (viewName != null) Name = viewName;
            else if (Name == null) Name = projection.ToString();
            if (!parallel) m_modeId = DisplayModeDescription.ShadedId;
            return true;
        }

        // ---- camera -----------------------------------------------------------------------------
        public Point3d CameraLocation => m_location;
        public Point3d CameraTarget => m_target;
        public Vector3d CameraDirection
        {
            get { var d = m_target - m_location; d.Unitize(); return d; }
        }
        public Vector3d CameraUp
        {
            get => CameraY;
            set => SetCameraUp(value);
        }
        public Vector3d CameraZ { get { var z = -CameraDirection; return z; } }
        public Vector3d CameraY
        {
            get
            {
                var z = CameraZ;
                var y = m_up - z * (m_up * z);
                if (!y.Unitize())
                {
                    // Up along the direction: take any vector across it.
                    y = Math.Abs(z.Z) < 0.9 ? Vector3d.ZAxis : Vector3d.YAxis;
                    y = y - z * (y * z);
                    y.Unitize();
                }
                return y;
            }
        }
        public Vector3d CameraX => Vector3d.CrossProduct(CameraY, CameraZ);
        public double TargetDistance => m_location.DistanceTo(m_target);
        public bool IsValidCamera => m_location.IsValid && m_target.IsValid && m_location.DistanceTo(m_target) > 1e-12 && !Vector3d.CrossProduct(m_up, CameraDirection).IsTiny(1e-12);

        public bool GetCameraFrame(out Plane frame)
        {
            frame = default(Plane);
            if (!IsValidCamera) return false;
            frame = new Plane(m_location, CameraX, CameraY);
            return true;
        }

        public void SetCameraLocations(Point3d targetLocation, Point3d cameraLocation)
        {
            if (targetLocation.DistanceTo(cameraLocation) <= 1e-12) return;
            m_target = targetLocation;
            m_location = cameraLocation;
        }

        public bool SetCameraUp(Vector3d up)
        {
            if (up.IsTiny(1e-12) || Vector3d.CrossProduct(up, CameraDirection).IsTiny(1e-12)) return false;
            m_up = up;
            return true;
        }

        // ---- frustum ----------------------------------------------------------------------------
        double HalfMinTan() => 12.0 / m_lens;

        /// <summary>
        /// Near and far depend only on the target distance here: a perspective camera 150 units
        /// from its target gets near 0.15 and far 100000. Rhino instead fits its clipping planes to
        /// the bounding box of what the view shows.
        /// </summary>
        double NearDistance => m_parallel ? 1e-3 : Math.Max(1e-3, TargetDistance * 1e-3);
        double FarDistance => Math.Max(1e5, TargetDistance * 1e3);

        public bool GetFrustum(out double left, out double right, out double bottom, out double top, out double nearDistance, out double farDistance)
        {
            nearDistance = NearDistance;
            farDistance = FarDistance;
            double halfH, halfW;
            if (m_parallel)
            {
                halfH = m_halfHeight;
                halfW = halfH * Aspect;
            }
            else
            {
                double halfMin = nearDistance * HalfMinTan();
                if (Aspect >= 1.0) { halfH = halfMin; halfW = halfMin * Aspect; }
                else { halfW = halfMin; halfH = halfMin / Aspect; }
            }
            left = -halfW; right = halfW; bottom = -halfH; top = halfH;
            return IsValidCamera;
        }

        /// <summary>Corners of the near plane: left bottom, right bottom, left top, right top.</summary>
        public Point3d[] GetNearRect() => Rect(NearDistance);

        Point3d[] Rect(double depth)
        {
            GetFrustum(out double l, out double r, out double b, out double t, out double n, out _);
            double s = m_parallel ? 1.0 : depth / n;
            var o = m_location + CameraDirection * depth;
            var x = CameraX; var y = CameraY;
            return new[] { o + x * (l * s) + y * (b * s), o + x * (r * s) + y * (b * s), o + x * (l * s) + y * (t * s), o + x * (r * s) + y * (t * s) };
        }

        public bool GetFrustumLine(double screenX, double screenY, out Line worldLine)
        {
            worldLine = new Line(Point3d.Unset, Point3d.Unset);
            if (!IsValidCamera || m_size.Width <= 0 || m_size.Height <= 0) return false;
            GetFrustum(out double l, out double r, out double b, out double t, out double n, out double f);
            double u = l + (r - l) * screenX / m_size.Width;
            double v = t - (t - b) * screenY / m_size.Height;
            var x = CameraX; var y = CameraY; var d = CameraDirection;
            if (m_parallel)
            {
                var p = m_location + x * u + y * v;
                worldLine = new Line(p + d * n, p + d * f);
            }
            else
            {
                var near = m_location + d * n + x * u + y * v;
                var far = m_location + (near - m_location) * (f / n);
                worldLine = new Line(near, far);
            }
            return true;
        }

        /// <summary>Client (pixel) coordinates of a world point, y down; Unset behind a perspective camera.</summary>
        public Point2d WorldToClient(Point3d worldPoint)
        {
            if (!IsValidCamera) return Point2d.Unset;
            GetFrustum(out double l, out double r, out double b, out double t, out double n, out _);
            var v = worldPoint - m_location;
            double cx = v * CameraX, cy = v * CameraY, depth = v * CameraDirection;
            if (!m_parallel)
            {
                if (depth <= 1e-12) return Point2d.Unset;
                cx *= n / depth;
                cy *= n / depth;
            }
            double sx = (cx - l) / (r - l) * m_size.Width;
            double sy = (t - cy) / (t - b) * m_size.Height;
            return new Point2d(sx, sy);
        }

        /// <summary>Pixels per world unit at a point.</summary>
        public bool GetWorldToScreenScale(Point3d pointInFrustum, out double pixelsPerUnit)
        {
            pixelsPerUnit = 0.0;
            if (!IsValidCamera) return false;
            GetFrustum(out _, out _, out double b, out double t, out double n, out _);
            double worldHeight = t - b;
            if (!m_parallel)
            {
                double depth = (pointInFrustum - m_location) * CameraDirection;
                if (depth <= 1e-12) return false;
                worldHeight *= depth / n;
            }
            if (worldHeight <= 0) return false;
            pixelsPerUnit = m_size.Height / worldHeight;
            return true;
        }

        // ---- zoom -------------------------------------------------------------------------------
        public bool ZoomBoundingBox(BoundingBox box)
        {
            if (!box.IsValid || !IsValidCamera) return false;
            double radius = Math.Max(box.Diagonal.Length / 2.0, 1e-6) * 1.05;
            var dir = CameraDirection;
            var center = box.Center;
            if (m_parallel)
            {
                m_halfHeight = Aspect >= 1.0 ? radius : radius / Aspect;
                double dist = Math.Max(TargetDistance, radius * 4.0);
                m_target = center;
                m_location = center - dir * dist;
            }
            else
            {
                double halfAngle = Math.Atan(HalfMinTan());
                double dist = radius / Math.Sin(halfAngle);
                m_target = center;
                m_location = center - dir * dist;
            }
            return true;
        }

        /// <summary>Magnifies by a factor: a parallel frustum (or a perspective one with mode true) shrinks; otherwise the camera dollies.</summary>
        public bool Magnify(double magnificationFactor, bool mode)
        {
            if (!(magnificationFactor > 0)) return false;
            if (m_parallel) m_halfHeight /= magnificationFactor;
            else if (mode) m_lens *= magnificationFactor;
            else m_location = m_target - CameraDirection * (TargetDistance / magnificationFactor);
            return true;
        }
    }
}
