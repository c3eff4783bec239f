// Stand-in for RhinoCommon's Rhino.Geometry.DetailView: only the members this project calls.
namespace Rhino.Geometry
{
    /// <summary>A detail on a layout page; only its page to model scale is kept.</summary>
    public class DetailView : GeometryBase
    {
        public DetailView() { }

        public override Rhino.DocObjects.ObjectType ObjectType => Rhino.DocObjects.ObjectType.Detail;

        /// <summary>Set by whoever makes a perspective detail; such a detail takes no scale.</summary>
        internal bool IsParallelProjection { get; set; } = true;

        /// <summary>Page length over model length, both in the same unit.</summary>
        public double PageToModelRatio { get; private set; } = 1.0;

        /// <summary>Makes pageLength (in pageUnits) show modelLength (in modelUnits); fails in perspective.</summary>
        public bool SetScale(double modelLength, UnitSystem modelUnits, double pageLength, UnitSystem pageUnits)
        {
            if (!IsParallelProjection || !(modelLength > 0.0) || !(pageLength > 0.0)) return false;
            double f_page = pageLength * RhinoMath.UnitScale(pageUnits, modelUnits);
            if (!(f_page > 0.0)) return false;
            PageToModelRatio = f_page / modelLength;
            return true;
        }

        public override GeometryBase Duplicate() =>
            CopyBaseTo(new DetailView { IsParallelProjection = IsParallelProjection, PageToModelRatio = PageToModelRatio });
    }
}
