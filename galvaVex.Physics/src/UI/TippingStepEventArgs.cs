using System;
using galvaVex.Physics.Solvers;
using Rhino.Geometry;

namespace galvaVex.Physics.UI;

/// <summary>
/// One finished simulation step: the track it belongs to, its transform
/// delta and the frame that produced it.
/// </summary>
public class TippingStepEventArgs : EventArgs {
  /// <summary>
  /// Identifies the trajectory this step belongs to, by its place in the animator's Add order.
  /// </summary>
  public int TrackIndex;
  public Transform Delta = Transform.Identity;
  public TippingFrame Frame;
}
