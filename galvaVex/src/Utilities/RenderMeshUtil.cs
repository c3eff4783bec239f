using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace galvaVex.Utilities
{
  /// <summary>
  /// The render meshes of a whole object: every render mesh it has, and for a block instance the
  /// meshes of its definition's objects under the instance's transform.
  /// </summary>
  internal static class RenderMeshUtil
  {
    /// <summary>The object's render meshes that have faces, created first with the object's render mesh
    /// parameters when it has none.</summary>
    public static List<Mesh> MeshesOf(RhinoObject obj)
    {
      List<Mesh> meshes = new List<Mesh>();
      if (obj == null) return meshes;

      Mesh[] v_meshes = obj.GetMeshes(MeshType.Render);
      if (v_meshes == null || v_meshes.Length == 0)
      {
        // Render meshes are built on demand with the object's own parameters when it has none.
        obj.CreateMeshes(MeshType.Render, obj.GetRenderMeshParameters(), false);
        v_meshes = obj.GetMeshes(MeshType.Render);
      }
      if (v_meshes == null) return meshes;

      foreach (Mesh mesh in v_meshes)
        if (mesh != null && mesh.Faces.Count > 0) meshes.Add(mesh);
      return meshes;
    }

    /// <summary>All of an object's render meshes appended into one; a block instance is opened and its
    /// objects' meshes merged under the instance's transform. Null when there are no faces.</summary>
    public static Mesh MergedMeshOf(RhinoObject obj)
    {
      // An instance has no render meshes of its own here; its definition's objects are meshed
      // instead.
      if (obj is InstanceObject instance) return MergedMeshOfBlock(instance);
      List<Mesh> v_meshes = MeshesOf(obj);
      if (v_meshes.Count == 0) return null;

      Mesh merged = new Mesh();
      foreach (Mesh mesh in v_meshes) merged.Append(mesh);
      return merged.Faces.Count > 0 ? merged : null;
    }

    /// <remarks>A block's own objects can themselves be instances: they go through the same method,
    /// so nested blocks flatten down to meshes rather than dropping out.</remarks>
    private static Mesh MergedMeshOfBlock(InstanceObject instance)
    {
      InstanceDefinition definition = instance.InstanceDefinition;
      RhinoObject[] v_objects = definition?.GetObjects();
      if (v_objects == null) return null;

      Mesh merged = new Mesh();
      foreach (RhinoObject rhinoObject in v_objects)
      {
        Mesh mesh = MergedMeshOf(rhinoObject);
        if (mesh != null) merged.Append(mesh);
      }
      // An instance whose definition yields no faces gives null, the same as an object without
      // meshes.
      if (merged.Faces.Count == 0) return null;

      // The transform is applied once to the merged block, after any nested instance has applied
      // its own.
      merged.Transform(instance.InstanceXform);
      return merged;
    }
  }
}
