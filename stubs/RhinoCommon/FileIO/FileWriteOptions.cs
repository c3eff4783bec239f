// Stand-in for RhinoCommon's Rhino.FileIO write/read option classes.
namespace Rhino.FileIO
{
    public class FileWriteOptions
    {
        public bool WriteSelectedObjectsOnly { get; set; }
        public bool SuppressDialogBoxes { get; set; }
        public bool SuppressAllInput { get; set; }
        public bool WriteGeometryOnly { get; set; }
        public bool IncludeRenderMeshes { get; set; } = true;
        public bool IncludePreviewImage { get; set; } = true;
        public bool IncludeHistory { get; set; } = true;
        public bool WriteUserData { get; set; } = true;
        public int FileVersion { get; set; } = 8;
        public bool UpdateDocumentPath { get; set; } = true;
    }

    public class File3dmWriteOptions
    {
        public int Version { get; set; } = 8;
        public bool SaveRenderMeshes { get; set; } = true;
        public bool SaveAnalysisMeshes { get; set; } = true;
        public bool SaveUserData { get; set; } = true;
    }
}
