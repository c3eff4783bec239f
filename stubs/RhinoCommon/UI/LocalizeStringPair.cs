// Stand-in for RhinoCommon's Rhino.UI.LocalizeStringPair: an English string and its local translation.
namespace Rhino.UI
{
    public class LocalizeStringPair
    {
        public LocalizeStringPair(string english, string local)
        {
            English = english ?? string.Empty;
            Local = local ?? English;
        }
        public string English { get; }
        public string Local { get; }
    }
}
