/*
 * Pairs a name with a density and gives the density as text with at most four decimals, using the
 * invariant culture so the separator is always a period.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.UI;

namespace galvaVex.Utilities
{
    class DensityEntry
    {
        public string Name { get; set; }
        public double Density { get; set; }

        public DensityEntry(string s_name, double f_density)
        {
            Name = s_name;
            Density = f_density;
        }

        public string Text
        {
            get 
            { 
                return  Density.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
            }
        }
    }
}
