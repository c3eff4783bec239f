// Stand-in for RhinoCommon's Rhino.RhinoMath: only the members this project calls.
using System;

namespace Rhino
{
    public static class RhinoMath
    {
        public const double ZeroTolerance = 2.3283064365386963e-10;
        public const double UnsetValue = -1.23432101234321e+308;
        public const double SqrtEpsilon = 1.490116119385e-8;
        public const double TwoPI = 2.0 * Math.PI;

        public static double ToRadians(double degrees) => degrees * (Math.PI / 180.0);
        public static double ToDegrees(double radians) => radians * (180.0 / Math.PI);

        public static bool IsValidDouble(double x) => x != UnsetValue && !double.IsNaN(x) && !double.IsInfinity(x);

        public static bool EpsilonEquals(double x, double y, double epsilon)
        {
            if (double.IsNaN(x) || double.IsNaN(y)) return false;
            if (double.IsPositiveInfinity(x)) return double.IsPositiveInfinity(y);
            if (double.IsNegativeInfinity(x)) return double.IsNegativeInfinity(y);
            if (Math.Abs(x) < epsilon && Math.Abs(y) < epsilon) return Math.Abs(x - y) < epsilon;
            if (x >= y - epsilon && x <= y + epsilon) return true;
            return false;
        }

        // Metres per one unit of each unit system (CustomUnits/None/Unset: 1).
        static double MetersPerUnit(UnitSystem units)
        {
            switch (units)
            {
                case UnitSystem.Angstroms: return 1.0e-10;
                case UnitSystem.Nanometers: return 1.0e-9;
                case UnitSystem.Microns: return 1.0e-6;
                case UnitSystem.Millimeters: return 1.0e-3;
                case UnitSystem.Centimeters: return 1.0e-2;
                case UnitSystem.Decimeters: return 1.0e-1;
                case UnitSystem.Meters: return 1.0;
                case UnitSystem.Dekameters: return 1.0e1;
                case UnitSystem.Hectometers: return 1.0e2;
                case UnitSystem.Kilometers: return 1.0e3;
                case UnitSystem.Megameters: return 1.0e6;
                case UnitSystem.Gigameters: return 1.0e9;
                case UnitSystem.Microinches: return 0.0254e-6;
                case UnitSystem.Mils: return 0.0254e-3;
                case UnitSystem.Inches: return 0.0254;
                case UnitSystem.Feet: return 0.3048;
                case UnitSystem.Yards: return 0.9144;
                case UnitSystem.Miles: return 1609.344;
                case UnitSystem.PrinterPoints: return 0.0254 / 72.0;
                case UnitSystem.PrinterPicas: return 0.0254 / 6.0;
                case UnitSystem.NauticalMiles: return 1852.0;
                case UnitSystem.AstronomicalUnits: return 1.495978707e11;
                case UnitSystem.LightYears: return 9.4607304725808e15;
                case UnitSystem.Parsecs: return 3.08567758149137e16;
                default: return 1.0;
            }
        }

        /// Factor that turns a length in <paramref name="from"/> units into <paramref name="to"/> units.
        public static double UnitScale(UnitSystem from, UnitSystem to)
        {
            if (from == to) return 1.0;
            if (from == UnitSystem.None || to == UnitSystem.None || from == UnitSystem.Unset || to == UnitSystem.Unset) return 1.0;
            return MetersPerUnit(from) / MetersPerUnit(to);
        }
    }
}
