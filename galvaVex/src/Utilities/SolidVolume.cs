using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using System.Collections.Generic;

namespace galvaVex.Utilities;

internal static class SolidVolume
{
    /// <summary>
    /// True when <paramref name="obj"/> represents a closed/solid boundary from which a volume
    /// can be derived. Mesh uses <c>IsClosed</c>; SubD / Extrusion / Brep / Surface route
    /// through Rhino's native <c>IsSolid</c> flag. Other objects return false.
    /// </summary>
    public static bool IsSolid(RhinoObject obj)
    {
        // A null object counts as not solid, so Of and OnlyClosed never dereference it.
        if (obj is null) return false;
        switch (obj.Geometry)
        {
            case Mesh m: return m.IsClosed;
            case SubD sd: return sd.IsSolid;
            case Extrusion e: return e.IsSolid;
            case Brep b: return b.IsSolid;
            case Surface s: return s.IsSolid;
            default: return false;
        }
    }

    /// <summary>
    /// Volume in model units cubed for a solid geometry. Mesh delegates to Rhino's
    /// closed-mesh volume; SubD / Extrusion / Brep / Surface convert to a Brep and
    /// run <c>VolumeMassProperties.Compute</c>. Non-solid objects return 0.
    /// </summary>
    public static double Of(RhinoObject obj)
    {
        // Runs first so the mesh branch below only ever sees closed meshes, which is what Volume()
        // needs to be meaningful.
        if (!IsSolid(obj)) return 0.0;
        if (obj.Geometry is Mesh m) return m.Volume();
        Brep brep = AsBrep(obj);
        // A SubD or Surface conversion can yield no Brep. That case reports zero volume instead of
        // throwing.
        if (brep is null) return 0.0;
        var vmp = VolumeMassProperties.Compute(brep);
        // Compute can return null, for example on degenerate geometry. That case gives 0.
        return vmp?.Volume ?? 0.0;
    }

    static Brep AsBrep(RhinoObject obj) => obj.Geometry switch
    {
        Brep b => b,
        Extrusion e => e.ToBrep(),
        SubD sd => sd.ToBrep(SubDToBrepOptions.DefaultPacked),
        Surface s => Brep.CreateFromSurface(s),
        _ => null,
    };

    /// <summary>
    /// Returns true when every given object is solid; otherwise selects all non-solid objects,
    /// shows the given message, and returns false.
    /// </summary>
    public static bool OnlyClosed(RhinoDoc doc, IEnumerable<RhinoObject> v_objects, string s_message, string s_title)
    {
        List<RhinoObject> v_bad = [];
        foreach (RhinoObject obj in v_objects)
            if (!IsSolid(obj)) v_bad.Add(obj);

        if (v_bad.Count == 0) return true;

        // Clears the selection first so that only the offending objects stay selected for the user
        // to find.
        doc.Objects.UnselectAll();
        foreach (RhinoObject obj in v_bad) doc.Objects.Select(obj.Id);
        // Redraws before the modal message so the highlight is visible while it is open.
        doc.Views.Redraw();
        Dialogs.ShowMessage(s_message, s_title);
        return false;
    }

    /// <summary>
    /// Returns the cm-per-model-unit conversion factor for the document's model unit.
    /// </summary>
    public static double ToCentimetres(RhinoDoc doc)
        => RhinoMath.UnitScale(doc.ModelUnitSystem, UnitSystem.Centimeters);
}
