namespace galvaVex.LookAtCommands
{
    /// <summary>
    /// The default figures that LookAtLoadDefault turns into LookAt blocks, in millimetres. Each
    /// outline is one cubic, non-rational NURBS curve: its control points as space-separated
    /// "x,y,z" triples and its knots (point count + 2 of them) as comma-separated numbers.
    /// </summary>
    internal static class LookAtDefaultData
    {
        public sealed class Outline
        {
            public string Points;
            public string Knots;
        }

        public sealed class Figure
        {
            public string Name;
            public Outline[] Outlines;
        }

        /// <summary>
        /// A standing board, 600 mm wide and 1800 mm high, in the XZ plane with its base centred
        /// on the origin.
        /// </summary>
        public static readonly Figure[] FIGURES =
        {
            new Figure
            {
                Name = "Board",
                Outlines = new[]
                {
                    new Outline
                    {
                        Points = "-300,0,0 -300,0,0 300,0,0 300,0,0 300,0,1800 300,0,1800 -300,0,1800 -300,0,1800 -300,0,0 -300,0,0",
                        Knots = "0,0,0,1,2,3,4,5,6,7,7,7",
                    },
                },
            },
        };
    }
}
