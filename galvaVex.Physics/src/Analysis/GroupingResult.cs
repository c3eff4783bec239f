/*
 * Data holders for body grouping: each group lists the objects forming one body with a top group
 * index of -1 by default, and the result collects ids and warnings.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace galvaVex.Physics.Analysis
{
    public class BodyGroup
    {
        public List<RhinoObject> Objects = new List<RhinoObject>();
        public int TopGroupIndex = -1;
    }

    public class GroupingResult
    {
        public List<BodyGroup> Bodies = new List<BodyGroup>();
        public List<Guid> AutoIncludedIds = new List<Guid>();
        public List<Guid> HiddenOrLockedIds = new List<Guid>();
        public List<Guid> AmbiguousIds = new List<Guid>();
        public List<string> Warnings = new List<string>();
    }
}
