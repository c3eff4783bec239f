namespace galvaVex.Utilities
{
    // A material in the density library: its density in g/cc, and the text that shows it in the
    // dropdown.
    internal class DensityEntry

    {
        internal string Name;
        internal string Text;
        internal double Density;
    }
}
