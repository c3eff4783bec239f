/*
 * Holds a friction value, its source, and any text that failed to parse.
 */
using Rhino.DocObjects;

namespace galvaVex.Physics.Analysis
{
	public class FrictionInfo
	{
		public double Friction;
		public FrictionOrigin Origin = FrictionOrigin.Default;
		public string UnparsableValue;

		public bool UsedDefault => Origin == FrictionOrigin.Default;
	}
}
