using Rhino;

namespace galvaVex.GH;

/// <summary>
/// galvaVex 팔레트 전역 상수.
/// </summary>
public static class GL
{
    public const string CATEGORY = "galvaVex";

    public const string SUB_CURVE = "Curve";
    public const string SUB_SURFACE = "Surface";
    public const string SUB_MESH = "Mesh";
    public const string SUB_UTIL = "Util";

    public const double TOL_FALLBACK = 0.001;
    /// <summary>
    /// One degree in radians, used only when no document is open.
    /// </summary>
    public const double TOL_ANGLE_FALLBACK = 0.0174532925199433; // 1도 = 1° 의 라디안값

    /// <summary>활성 Rhino 문서의 절대 허용오차. 문서가 없으면 고정 fallback.</summary>
    public static double Tolerance => RhinoDoc.ActiveDoc?.ModelAbsoluteTolerance ?? TOL_FALLBACK;

    /// <summary>활성 Rhino 문서의 각도 허용오차(라디안). 문서가 없으면 1° fallback.</summary>
    public static double AngleTolerance => RhinoDoc.ActiveDoc?.ModelAngleToleranceRadians ?? TOL_ANGLE_FALLBACK;
}
