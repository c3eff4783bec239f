using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace galvaVex.AnnotationCommands;

internal class CalloutResult
{
    public readonly List<CalloutSpot> Spots = new();
    public Curve Guide;
    public double Reach;
    /// <summary>
    /// An unset plane and an empty box mark values that have not been computed yet.
    /// </summary>
    public Plane Top = Plane.Unset;
    public BoundingBox Whole = BoundingBox.Empty;
}

internal class CalloutSpot
{
    public Guid Id;

    public Point3d Anchor;
    public Point3d At;             //where the callout points
    public Plane Frame;            //this spot's own frame

    public Curve Badge;
    public Line Leader;
    public string Text;

    public bool Crowded;
}

//The values a callout is worked from.
internal class CalloutRecipe
{
    /// <summary>
    /// These are the defaults used until a recipe is filled in.
    /// </summary>
    public double Width = 10, Height = 5, TextHeight = 3;
    public double Offset;
    public double GuideSpace = 20;
    /// <summary>
    /// Kind is stored as an int and holds a GuideKind value.
    /// </summary>
    public int Kind;                       //GuideKind
    public double Distance = 30;
    public int MaxStep = 10;
    public double Angle = 30;
    public double AngleRange = 120;

    public double PlaneAngle;
    public double PlaneShift;

    public int Spread;
    public int Numbering;
    /// <summary>
    /// Sort defaults to "X".
    /// </summary>
    public string Sort = "X";
    public bool Reverse;
}
