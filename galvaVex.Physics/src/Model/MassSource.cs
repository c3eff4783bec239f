/*
 * Lists the kinds of geometry that a body's mass can come from.
 */
namespace galvaVex.Physics.Model
{
  public enum MassSource { Brep, Surface, PolyhedralMesh, MeshObject, RenderMesh, SubDMesh }
}
