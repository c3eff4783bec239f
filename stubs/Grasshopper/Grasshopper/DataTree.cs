// Stand-in for Grasshopper's Grasshopper.DataTree<T> (and Grasshopper.Kernel.Data.IGH_DataTree): plain values kept in branches by path.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;

namespace Grasshopper.Kernel.Data
{
    public interface IGH_DataTree
    {
        IList<GH_Path> Paths { get; }
        IList Branch(GH_Path path);
    }
}

namespace Grasshopper
{
    public class DataTree<T> : IGH_DataTree
    {
        private readonly List<GH_Path> _paths = new List<GH_Path>();
        private readonly Dictionary<GH_Path, List<T>> _branches = new Dictionary<GH_Path, List<T>>();

        public IList<GH_Path> Paths => _paths.AsReadOnly();
        public int BranchCount => _paths.Count;
        public int DataCount => _branches.Values.Sum(b => b.Count);

        public List<T> Branch(GH_Path path) => _branches.TryGetValue(path, out List<T> branch) ? branch : null;

        IList IGH_DataTree.Branch(GH_Path path) => Branch(path);

        public List<T> EnsurePath(GH_Path path)
        {
            if (!_branches.TryGetValue(path, out List<T> branch))
            {
                branch = new List<T>();
                _branches.Add(path, branch);
                _paths.Add(path);
            }

            return branch;
        }

        public void Add(T data, GH_Path path) => EnsurePath(path).Add(data);

        public override string ToString() => string.Format("Tree ({0} branches, {1} items)", BranchCount, DataCount);
    }
}
