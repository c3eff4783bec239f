// Stand-in for RhinoCommon's curve and surface enums of Rhino.Geometry (CurveEnd, CurveExtensionStyle, IsoStatus...): only the members this project calls.
namespace Rhino.Geometry
{
    public enum CurveEnd { None = 0, Start = 1, End = 2, Both = 3 }
    public enum CurveExtensionStyle { Line = 0, Arc = 1, Smooth = 2 }
    public enum CurveKnotStyle { Uniform = 0, Chord = 1, ChordSquareRoot = 2, UniformPeriodic = 3, ChordPeriodic = 4, ChordSquareRootPeriodic = 5 }
    public enum CurveOffsetCornerStyle { None = 0, Sharp = 1, Round = 2, Smooth = 3, Chamfer = 4 }
    public enum CurveEvaluationSide { Default = 0, Below = -1, Above = 1 }
    /// <summary>
    /// Lacks RhinoCommon's Flags attribute, so combined values print as numbers here rather than
    /// member names.
    /// </summary>
    public enum CurveSimplifyOptions { None = 0, SplitAtFullyMultipleKnots = 1, RebuildLines = 2, RebuildArcs = 4, RebuildRationals = 8, AdjustG1 = 16, Merge = 32, All = 63 }
    public enum IsoStatus { None = 0, X = 1, Y = 2, West = 3, South = 4, East = 5, North = 6 }
    public enum BrepSolidOrientation { Unknown = 2, None = 0, Outward = 1, Inward = -1 }
    public enum PointFaceRelation { Exterior = 0, Interior = 1, Boundary = 2 }
    public enum PointContainment { Unset = 0, Inside = 1, Outside = 2, Coincident = 3 }
}
