/*
 * Rebuilds a list of curves so that each one is mirror-symmetric about a plane, with a flag to
 * keep the shape from the other side of the plane. Solve gathers the curves, the plane and the
 * flag, and rejects an invalid plane before any curve is processed. The rebuilding itself is done
 * by CurveUtil.Symmetric. The null entries in its result count as failures and produce one summary
 * warning, and the list is output as returned, nulls included.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;
using galvaVex.GH.Core;

namespace galvaVex.GH.Components.Curves;

public class SymmetricCrvComponent : GadgetComponent
{
    public SymmetricCrvComponent() : base("Symmetric Curve", "SymmetricCrv",
        "Rebuild curves so that they are mirror-symmetric about a plane",
        "galvaVex", "Curve") { }

    public override Guid ComponentGuid => new Guid("420275a4-5ee8-4c0a-9c7d-44bd33cddbe3");

    protected override System.Drawing.Bitmap Icon => Res.Icon("icon__SymetricCrv");

    public override GH_Exposure Exposure => GH_Exposure.primary;

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
        pManager.AddCurveParameter("Curves to make symmetric", "crv", "Curves to rebuild", GH_ParamAccess.list);
        pManager.AddPlaneParameter("Mirror plane", "plane", "Mirror plane", GH_ParamAccess.item, Plane.WorldXY);
        pManager.AddBooleanParameter("flip", "flip", "Keep the other side of the plane", GH_ParamAccess.item, false);
        pManager[1].Optional = true;
        pManager[2].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
        pManager.AddCurveParameter("crv", "crv", "Symmetric curves", GH_ParamAccess.list);
    }

    protected override void Solve(IGH_DataAccess DA)
    {
        var curves = new List<Curve>();
        Plane plane = Plane.WorldXY;
        bool flip = false;

        // A missing or empty curve list ends the solve with no output and no message.
        if (!DA.GetDataList(0, curves) || curves.Count == 0) return;
        DA.GetData(1, ref plane);
        DA.GetData(2, ref flip);

        if (!plane.IsValid)
        {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Mirror plane is not valid.");
            return;
        }

        List<NurbsCurve> results = CurveUtil.Symmetric(curves, plane, flip);

        int failed = 0;
        // Each null in the results counts as one curve that could not be rebuilt; for example, two
        // nulls out of five give the warning "2 curve(s) could not be rebuilt."
        foreach (var crv in results)
            if (crv is null) failed++;
        if (failed > 0)
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"{failed} curve(s) could not be rebuilt.");

        DA.SetDataList(0, results);
    }
}
