/*
 * Reorients a curve so that it runs in a chosen direction along one world axis, without changing
 * its shape. Solve reads the curve, an axis index and a direction flag. It copies the curve and
 * reverses the copy when the start and end coordinates on that axis are in the wrong order.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace galvaVex.GH.Components.Curves;

public class FlipCurveComponent : GadgetComponent
{
    public FlipCurveComponent() : base("Flip Curve", "Flip", "Flip curve along axis", "galvaVex", "Curve") { }

    public override Guid ComponentGuid => new Guid("44733d0c-ae5a-43e4-b88a-c325dd1c3c21");

    protected override System.Drawing.Bitmap Icon => Res.Icon("FlipCurve");

    public override GH_Exposure Exposure => GH_Exposure.primary;

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
        pManager.AddCurveParameter("Curve Flip Along Axis", "C", "Curve to flip", GH_ParamAccess.item);
        pManager.AddIntegerParameter("i", "i", "0: X , 1: Y, 2: Z", GH_ParamAccess.item, 0);
        pManager.AddBooleanParameter("r", "r", "True : + direction / False : - direction", GH_ParamAccess.item, false);
        pManager[1].Optional = true;
        pManager[2].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
        pManager.AddCurveParameter("C", "C", "Flipped curve", GH_ParamAccess.item);
    }

    protected override void Solve(IGH_DataAccess DA)
    {
        Curve? crv = null;
        int axis = 0;
        bool reversed = false;

        if (!DA.GetData(0, ref crv) || crv is null) return;
        DA.GetData(1, ref axis);
        DA.GetData(2, ref reversed);

        // Only 0, 1 and 2 index a point's X, Y and Z coordinates, so any other value passes the
        // input through unchanged with a warning.
        if (axis < 0 || axis > 2)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "i must be 0 (X), 1 (Y) or 2 (Z).");
            DA.SetData(0, crv);
            return;
        }

        // Reverse changes the curve it is called on, so it works on a copy and leaves the input
        // curve untouched.
        var crvDup = crv.DuplicateCurve();
        double sp = crvDup.PointAtStart[axis];
        double ep = crvDup.PointAtEnd[axis];
        // With r true the copy runs from the lower to the higher coordinate: start x=5 and end x=1
        // gets reversed so x goes 1 to 5. With r false it runs from higher to lower. Equal
        // coordinates leave it unchanged.
        if (reversed)
        {
            if (sp > ep) crvDup.Reverse();
        }
        else
        {
            if (sp < ep) crvDup.Reverse();
        }

        DA.SetData(0, crvDup);
    }
}
