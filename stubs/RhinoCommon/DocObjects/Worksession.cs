// Stand-in for RhinoCommon's Rhino.DocObjects.Worksession: a document that attaches no other models.
namespace Rhino.DocObjects
{
    public class Worksession
    {
        internal Worksession(RhinoDoc doc) { }
        public string[] ModelPaths => new string[0];
    }
}
