// Stand-in for Grasshopper's Grasshopper.Kernel.Data.GH_Path: a branch address such as {0;2}.
using System;
using System.Linq;

namespace Grasshopper.Kernel.Data
{
    public sealed class GH_Path : IEquatable<GH_Path>
    {
        private readonly int[] _indices;

        public GH_Path(params int[] indices)
        {
            _indices = indices == null || indices.Length == 0 ? new[] { 0 } : (int[])indices.Clone();
        }

        public GH_Path PrependElement(int element) => new GH_Path(new[] { element }.Concat(_indices).ToArray());

        public bool Equals(GH_Path other) => other != null && _indices.SequenceEqual(other._indices);

        public override bool Equals(object obj) => Equals(obj as GH_Path);

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (int i in _indices)
            {
                hash = hash * 31 + i;
            }

            return hash;
        }

        public override string ToString() => "{" + string.Join(";", _indices) + "}";
    }
}
