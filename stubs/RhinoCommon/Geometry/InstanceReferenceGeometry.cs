// Stand-in for RhinoCommon's Rhino.Geometry.InstanceReferenceGeometry: only the members this project calls.
using System;

namespace Rhino.Geometry
{
    /// <summary>A block instance: the definition it names and where it places it.</summary>
    public class InstanceReferenceGeometry : GeometryBase
    {
        public InstanceReferenceGeometry(Guid instanceDefinitionId, Transform transform)
        {
            ParentIdefId = instanceDefinitionId;
            Xform = transform;
        }

        public Guid ParentIdefId { get; }
        public Transform Xform { get; private set; }

        public override Rhino.DocObjects.ObjectType ObjectType => Rhino.DocObjects.ObjectType.InstanceReference;

        public override GeometryBase Duplicate() => CopyBaseTo(new InstanceReferenceGeometry(ParentIdefId, Xform));

        public override bool Transform(Transform xform)
        {
            Xform = xform * Xform;
            return true;
        }
    }
}
