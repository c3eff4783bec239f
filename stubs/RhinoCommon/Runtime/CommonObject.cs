// Stand-in for RhinoCommon's Rhino.Runtime.CommonObject: only the members this project calls.
using System;

namespace Rhino.Runtime
{
    public abstract class CommonObject : IDisposable
    {
        public virtual bool IsValid => true;
        public void Dispose() { }
    }
}
