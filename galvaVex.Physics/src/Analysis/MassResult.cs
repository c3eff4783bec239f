/*
 * Collects what MassResolver.Compute produces: parts, ids of objects that failed, warning texts,
 * and how many parts used a default density.
 */
using galvaVex.Physics.Model;
using System;
using System.Collections.Generic;
namespace galvaVex.Physics.Analysis
{
    public class MassResult
    {
        public List<MassPart> Parts = new List<MassPart>();
        public List<Guid> InvalidObjectIds = new List<Guid>();
        public List<string> Warnings = new List<string>();
        public int DefaultedDensityCount;
        public bool HasInvalid => InvalidObjectIds.Count > 0;
    }
}
