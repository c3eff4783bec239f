namespace galvaVex.CurveCommands
{
    /// <summary>
    /// Match options shared between a command and MatchEditor.
    /// </summary>
    internal sealed class MatchChoice
    {
        public int Level;
        public int Keep;
        public bool Average;
        public int IsoMode;

        public bool Refine = true;
        public double RefineDistance = 0.01;
        public double RefineAngle = 1.0;
        public double RefineCurvature = 0.05;

        #region Comparison

        /// <summary>
        /// Shallow copy; every field is a value type, so the clone is independent.
        /// </summary>
        public MatchChoice Clone() => (MatchChoice)this.MemberwiseClone();

        /// <summary>
        /// True when the options that affect the target agree; Level and Keep
        /// are not compared.
        /// </summary>
        public bool SameTarget(MatchChoice other)
            => other != null
                && this.Average == other.Average
                && this.IsoMode == other.IsoMode
                && this.Refine == other.Refine
                && this.RefineDistance == other.RefineDistance
                && this.RefineAngle == other.RefineAngle
                && this.RefineCurvature == other.RefineCurvature;
        
        #endregion
    }
}
