// Stand-in for RhinoCommon's enums of Rhino.DocObjects (ObjectType, ObjectColorSource, ObjectMode...).
namespace Rhino.DocObjects
{
    [System.Flags]
    public enum ObjectType : uint
    {
        None = 0, Point = 1, PointSet = 2, Curve = 4, Surface = 8, Brep = 0x10, Mesh = 0x20, Light = 0x100,
        Annotation = 0x200, InstanceDefinition = 0x800, InstanceReference = 0x1000, TextDot = 0x2000, Grip = 0x4000,
        Detail = 0x8000, Hatch = 0x10000, MorphControl = 0x20000, SubD = 0x40000, BrepLoop = 0x80000,
        BrepVertex = 0x100000, PolysrfFilter = 0x200000, EdgeFilter = 0x400000, PolyedgeFilter = 0x800000,
        MeshVertex = 0x01000000, MeshEdge = 0x02000000, MeshFace = 0x04000000, Cage = 0x08000000, Phantom = 0x10000000,
        ClipPlane = 0x20000000, Extrusion = 0x40000000, AnyObject = 0xFFFFFFFF
    }
    public enum ObjectColorSource { ColorFromLayer = 0, ColorFromObject = 1, ColorFromMaterial = 2, ColorFromParent = 3 }
    public enum ObjectMaterialSource { MaterialFromLayer = 0, MaterialFromObject = 1, MaterialFromParent = 3 }
    public enum ObjectMode { Normal = 0, Hidden = 1, Locked = 2, InstanceDefinitionObject = 3 }
    public enum ActiveSpace { None = 0, ModelSpace = 1, PageSpace = 2 }
    public enum ObjectSectionAttributesSource { FromLayer = 0, FromObject = 1, FromParent = 2, FromSectioner = 3 }
    public enum TextHorizontalAlignment { Left = 0, Center = 1, Right = 2, Auto = 3 }
    public enum TextVerticalAlignment { Top = 0, MiddleOfTop = 1, BottomOfTop = 2, Middle = 3, MiddleOfBottom = 4, Bottom = 5, BottomOfBoundingBox = 6 }
}
namespace Rhino.DocObjects
{
}
