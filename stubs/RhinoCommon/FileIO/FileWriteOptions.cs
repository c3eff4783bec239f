// Stand-in for RhinoCommon's Rhino.FileIO write/read option classes.
namespace Rhino.FileIO
{
    public class FileWriteOptions
    {
    }

    public class File3dmWriteOptions
    {
    }
}
