// Stand-in for RhinoCommon's Rhino.UI.Controls namespace: the project imports it but uses no type of its own from it
// beyond this marker, kept so the namespace exists.
namespace Rhino.UI.Controls
{
    internal static class NamespaceMarker { }
}
