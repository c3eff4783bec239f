// Stand-in for Grasshopper's IGH_Structure and GH_Structure<T>: goo kept in branches by path, in the order the paths were made.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    public interface IGH_Structure
    {
        IList<GH_Path> Paths { get; }
        int PathCount { get; }
        int DataCount { get; }
        IList get_Branch(GH_Path path);
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
        void Clear();
    }

    public class GH_Structure<T> : IGH_Structure where T : IGH_Goo
    {
        private readonly List<GH_Path> _paths = new List<GH_Path>();
        private readonly Dictionary<GH_Path, List<T>> _branches = new Dictionary<GH_Path, List<T>>();

        public IList<GH_Path> Paths => _paths.AsReadOnly();
        public int PathCount => _paths.Count;
        public int DataCount => _branches.Values.Sum(b => b.Count);

        public List<T> this[GH_Path path] => _branches.TryGetValue(path, out List<T> branch) ? branch : null;

        IList IGH_Structure.get_Branch(GH_Path path) => this[path];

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

        /// <summary>Appends to the path {0}.</summary>
        public void Append(T data) => EnsurePath(new GH_Path(0)).Add(data);

        public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);

        public void Clear()
        {
            _paths.Clear();
            _branches.Clear();
        }

        public List<T> FlattenData() => _paths.SelectMany(p => _branches[p]).ToList();

        public IEnumerable<IGH_Goo> AllData(bool skipNulls)
            => FlattenData().Cast<IGH_Goo>().Where(g => !skipNulls || g != null);

        public override string ToString() => string.Format("{0} branches, {1} items", PathCount, DataCount);
    }
}
