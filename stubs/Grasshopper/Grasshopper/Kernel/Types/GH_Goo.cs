// Stand-in for Grasshopper's IGH_Goo, GH_Goo<T>, IGH_GeometricGoo and GH_GeometricGoo<T>: the data wrappers a parameter carries.
using System;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo
    {
        string TypeName { get; }

        bool CastFrom(object source);
        bool CastTo<Q>(ref Q target);
        object ScriptVariable();
        string ToString();
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected T m_value;

        protected GH_Goo()
        {
        }

        protected GH_Goo(T value)
        {
            m_value = value;
        }

        public virtual T Value
        {
            get => m_value;
            set => m_value = value;
        }

        public abstract string TypeName { get; }

        /// <summary>Takes a value of T as it is, or the value inside other goo.</summary>
        public virtual bool CastFrom(object source)
        {
            if (source is IGH_Goo goo)
            {
                source = goo.ScriptVariable();
            }

            if (source is T value)
            {
                m_value = value;
                return true;
            }

            return false;
        }

        public virtual bool CastTo<Q>(ref Q target)
        {
            if (m_value is Q value)
            {
                target = value;
                return true;
            }

            return false;
        }

        public virtual object ScriptVariable() => m_value;

        public override string ToString() => m_value == null ? "Null" : m_value.ToString();
    }

    public interface IGH_GeometricGoo : IGH_Goo
    {
        Guid ReferenceID { get; set; }
    }

    public abstract class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo, IGH_BakeAwareData
    {
        protected GH_GeometricGoo()
        {
        }

        protected GH_GeometricGoo(T value) : base(value)
        {
        }

        /// <summary>Id of the Rhino object this geometry was referenced from; empty for geometry made here.</summary>
        public Guid ReferenceID { get; set; }

        /// <summary>Adds the geometry to the document's object table.</summary>
        public virtual bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
        {
            obj_guid = Guid.Empty;
            GeometryBase geometry = GH_Convert.ToGeometryBase(m_value);
            if (doc == null || geometry == null)
            {
                return false;
            }

            obj_guid = doc.Objects.Add(geometry, att ?? doc.CreateDefaultAttributes());
            return obj_guid != Guid.Empty;
        }
    }
}
