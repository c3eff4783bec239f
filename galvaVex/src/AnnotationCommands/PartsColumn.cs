/*
 * Names eight column indices, 0 through 7, each with an explicit fixed value.
 */
namespace galvaVex.AnnotationCommands
{
    internal enum PartsColumn
    {
        Num = 0,
        Name = 1,
        Layer = 2,
        Material = 3,
        Color = 4,
        Density = 5,
        Weight = 6,
        Note = 7
    }
}
