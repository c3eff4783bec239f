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

//The shape of a callout's badge, in the order of the dialog's Type list.
internal static class CalloutKind { public const int Circle = 0; }

//Where callouts are sent, in the order of the dialog's Direction list ("4", "2", "1").
internal enum CalloutSpread { Quadrants, Opposite, Directional }

//How callouts are numbered, in the order of the dialog's Text type list.
internal enum CalloutNumbering { Numbers, Small }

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
    /// Kind is stored as an int and holds a CalloutKind value.
    /// </summary>
    public int Kind;                       //CalloutKind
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
