// Stand-in for Grasshopper's GH_Param<T> and GH_PersistentParam<T>: wires, access, the data of a solution and the persistent (default) data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    // How a parameter learns that another one took it as a source.
    internal interface IGH_RecipientList
    {
        void Add(IGH_Param recipient);
        void Remove(IGH_Param recipient);
    }

    public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param, IGH_RecipientList where T : class, IGH_Goo
    {
        private readonly List<IGH_Param> _sources = new List<IGH_Param>();
        private readonly List<IGH_Param> _recipients = new List<IGH_Param>();

        // True once a host handed data to this parameter; CollectData then leaves it alone.
        private bool _assigned;

        protected GH_Param()
        {
        }

        public GH_ParamAccess Access { get; set; } = GH_ParamAccess.item;
        public bool Optional { get; set; }
        public Type Type => typeof(T);

        public override void CreateAttributes()
        {
            m_attributes = new GH_Attributes<IGH_Param>(this);
        }

        // ------------------------------------------------------------------
        // wires
        // ------------------------------------------------------------------

        public int SourceCount => _sources.Count;
        public IList<IGH_Param> Sources => _sources.AsReadOnly();
        public IList<IGH_Param> Recipients => _recipients.AsReadOnly();

        public void AddSource(IGH_Param source)
        {
            if (source == null || source == this || _sources.Contains(source))
            {
                return;
            }

            _sources.Add(source);
            (source as IGH_RecipientList)?.Add(this);
        }

        public void RemoveSource(IGH_Param source)
        {
            if (_sources.Remove(source))
            {
                (source as IGH_RecipientList)?.Remove(this);
            }
        }

        public void RemoveAllSources()
        {
            foreach (IGH_Param source in _sources.ToList())
            {
                RemoveSource(source);
            }
        }

        /// <summary>Drops every wire in and out.</summary>
        public void IsolateObject()
        {
            RemoveAllSources();
            foreach (IGH_Param recipient in _recipients.ToList())
            {
                recipient.RemoveSource(this);
            }

            _recipients.Clear();
        }

        void IGH_RecipientList.Add(IGH_Param recipient)
        {
            if (!_recipients.Contains(recipient))
            {
                _recipients.Add(recipient);
            }
        }

        void IGH_RecipientList.Remove(IGH_Param recipient) => _recipients.Remove(recipient);

        // ------------------------------------------------------------------
        // data
        // ------------------------------------------------------------------

        protected GH_Structure<T> m_data = new GH_Structure<T>();

        /// <summary>
        /// The data is reachable only through the interface here; Grasshopper's GH_Param&lt;T&gt;
        /// also has a public VolatileData that returns the typed GH_Structure&lt;T&gt;.
        /// </summary>
        IGH_Structure IGH_Param.VolatileData => m_data;
        public int VolatileDataCount => m_data.DataCount;

        /// <summary>Converts a plain value or other goo to this parameter's goo; null when it cannot.</summary>
        public virtual T Convert(object data)
        {
            if (data == null)
            {
                return null;
            }

            if (data is T same)
            {
                return same;
            }

            if (typeof(T).IsAbstract || typeof(T).IsInterface)
            {
                return GH_Convert.ToGoo(data) as T;
            }

            var goo = (T)Activator.CreateInstance(typeof(T));
            return goo.CastFrom(data) ? goo : null;
        }

        /// <summary>Sets data of this solution by hand; CollectData then keeps it until ClearData.</summary>
        public void AddVolatileData(GH_Path path, int index, object data)
        {
            _assigned = true;
            List<T> branch = m_data.EnsurePath(path);
            T goo = Convert(data);
            if (index < 0 || index >= branch.Count)
            {
                branch.Add(goo);
            }
            else
            {
                branch[index] = goo;
            }
        }

        public void AddVolatileDataList(GH_Path path, IEnumerable list)
        {
            _assigned = true;
            List<T> branch = m_data.EnsurePath(path);
            if (list == null)
            {
                return;
            }

            foreach (object item in list)
            {
                branch.Add(Convert(item));
            }
        }

        public virtual void ClearData()
        {
            _assigned = false;
            m_data.Clear();
        }

        /// <summary>Unless a host set the data, takes the sources' data, or else the persistent data.</summary>
        public void CollectData()
        {
            if (_assigned)
            {
                return;
            }

            m_data.Clear();
            if (_sources.Count > 0)
            {
                foreach (IGH_Param source in _sources)
                {
                    if (source.VolatileDataCount == 0)
                    {
                        // An empty source only collects from its own wires or persistent data; the
                        // component that owns it is not run, unlike Grasshopper, whose solution
                        // computes upstream objects before their data is read. So a component's
                        // output gives data here only if that component already ran in this pass.
                        source.CollectData();
                    }

                    IGH_Structure data = source.VolatileData;
                    foreach (GH_Path path in data.Paths)
                    {
                        List<T> branch = m_data.EnsurePath(path);
                        foreach (object item in data.get_Branch(path))
                        {
                            branch.Add(Convert(item));
                        }
                    }
                }

                return;
            }

            CollectLocalData();
        }

        /// <summary>The data a parameter has of its own when no wire feeds it.</summary>
        protected virtual void CollectLocalData()
        {
        }
    }

    public abstract class GH_PersistentParam<T> : GH_Param<T> where T : class, IGH_Goo
    {
        public GH_Structure<T> PersistentData { get; } = new GH_Structure<T>();

        public int PersistentDataCount => PersistentData.DataCount;

        /// <summary>Replaces the persistent data with the given values.</summary>
        public bool SetPersistentData(params object[] values)
        {
            PersistentData.Clear();
            foreach (object value in values ?? new object[0])
            {
                T goo = Convert(value);
                if (goo == null)
                {
                    return false;
                }

                PersistentData.Append(goo);
            }

            return true;
        }

        protected override void CollectLocalData()
        {
            foreach (GH_Path path in PersistentData.Paths)
            {
                m_data.AppendRange(PersistentData[path], path);
            }
        }
    }
}
