/*
 * Four grip kinds; None comes first, so it is the default value.
 */
namespace galvaVex.SolidCommands
{
    internal enum GripKind
    {
        None, Face, Turn, Centre
    }
}
