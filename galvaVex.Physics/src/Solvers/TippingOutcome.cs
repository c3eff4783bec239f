/*
 * Lists how a tipping simulation can end and the events it records.
 */
namespace galvaVex.Physics.Solvers
{
  public enum TippingOutcome { DidNotStart, ReturnedUpright, Overturned, StillMoving, Aborted }
  public enum TippingEventKind { TipStart, Release, Impact, Rest }
}
