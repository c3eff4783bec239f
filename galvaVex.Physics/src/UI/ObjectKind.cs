/*
 * Lists the kinds of document object the interface tells apart.
 */
namespace galvaVex.Physics.UI
{
  public enum ObjectKind { Solid, Surface, Mesh, SubD, Block, Other, Missing }
}
