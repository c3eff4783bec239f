/*
 * Holds the settings and result containers for ground-contact analysis. ContactOptions carries the
 * tolerances, either defaults or copied from a Rhino document. GroundPlaneResult and ContactResult
 * carry the fitted plane, lowest height, penetration depth, contact points, support hulls and
 * warnings.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;
using Rhino.Display;

namespace galvaVex.Physics.Analysis
{
  public class ContactOptions
  {
    public Plane CustomPlane = Plane.WorldXY;
    public GroundMode Mode;

    public double Tolerance = 0.01;
    public double ContactTolerance = 0.01;
    /// <summary>
    /// Stored in radians, so the default of one degree is about 0.01745.
    /// </summary>
    public double AngleTolerance = RhinoMath.ToRadians(1);

    public double GroundLevel;
    public int SubDMeshLevel = 3;

    /// <summary>
    /// Both distance tolerances take the document's absolute tolerance; every other field keeps its
    /// initializer default.
    /// </summary>
    public static ContactOptions FromDocument(RhinoDoc p_doc)
    {
      return new ContactOptions()
      {
        Tolerance = p_doc.ModelAbsoluteTolerance,
        ContactTolerance = p_doc.ModelAbsoluteTolerance,
        AngleTolerance = p_doc.ModelAngleToleranceRadians
      };
    }
  }

  public class GroundPlaneResult
  {
    public Plane Plane = Plane.WorldXY;
    public double LowestHeight;
    public double PenetrationDepth;
    public List<string> Warnings = new List<string>();
    public bool IsValid;
  }

  public class ContactResult
  {
    public double LowestHeight;
    public Plane GroundPlane = Plane.WorldXY;

    public List<Point3d>ContactPoints = new List<Point3d>();
    public Hull2d Hull = new Hull2d();
    public bool HasPlanarSupport;
    public bool HasCurvedSupport;
    public bool HasLineContact;
    public Hull2d NonCurvedHull = new Hull2d();
    public List<string> Warnings = new List<string>();

    public double PenetrationDepth;

    /// <summary>
    /// True only when curved support is present and the full hull has area, but the hull without
    /// that curved support is degenerate.
    /// </summary>
    public bool ToleranceInduced
    {
      get
      {
        return HasCurvedSupport && !Hull.IsDegenerate && NonCurvedHull.IsDegenerate;
      }
    }
  }
}
