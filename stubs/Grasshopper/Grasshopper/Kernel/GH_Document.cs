// Stand-in for Grasshopper's GH_Document and GH_UndoUtil: the objects of a definition kept in memory, a plain solution pass and a list of undo records.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
    public class GH_Document
    {
        private readonly List<IGH_DocumentObject> _objects = new List<IGH_DocumentObject>();
        private bool _solving;

        public GH_Document()
        {
            UndoUtil = new GH_UndoUtil();
        }

        public GH_UndoUtil UndoUtil { get; }

        public IList<IGH_DocumentObject> Objects => _objects.AsReadOnly();

        /// <summary>Adds the object at the index (clamped); with update the document solves again.</summary>
        public bool AddObject(IGH_DocumentObject obj, bool update, int index = -1)
        {
            if (obj == null || _objects.Contains(obj))
            {
                return false;
            }

            if (obj is GH_DocumentObject docObject)
            {
                docObject.Document = this;
            }

            _objects.Insert(index < 0 || index > _objects.Count ? _objects.Count : index, obj);
            if (update)
            {
                NewSolution(false);
            }

            return true;
        }

        /// <summary>Finds by instance id; unless topLevelOnly, a component's parameters are searched too.</summary>
        public IGH_DocumentObject FindObject(Guid id, bool topLevelOnly)
        {
            foreach (IGH_DocumentObject obj in _objects)
            {
                if (obj.InstanceGuid == id)
                {
                    return obj;
                }

                if (!topLevelOnly && obj is GH_Component component)
                {
                    IGH_Param param = component.Params.Input.Concat(component.Params.Output).FirstOrDefault(p => p.InstanceGuid == id);
                    if (param != null)
                    {
                        return param;
                    }
                }
            }

            return null;
        }

        /// <summary>Removes the object and its wires.</summary>
        public bool RemoveObject(IGH_DocumentObject obj, bool update)
        {
            if (!_objects.Remove(obj))
            {
                return false;
            }

            if (obj is IGH_Param param)
            {
                param.IsolateObject();
            }
            else if (obj is GH_Component component)
            {
                foreach (IGH_Param p in component.Params.Input.Concat(component.Params.Output))
                {
                    p.IsolateObject();
                }
            }

            if (obj is GH_DocumentObject docObject)
            {
                docObject.Document = null;
            }

            if (update)
            {
                NewSolution(false);
            }

            return true;
        }

        public void RemoveObjects(IEnumerable<IGH_DocumentObject> objects, bool update)
        {
            foreach (IGH_DocumentObject obj in objects.ToList())
            {
                RemoveObject(obj, false);
            }

            if (update)
            {
                NewSolution(false);
            }
        }

        /// <summary>
        /// Solves every object in the order they were added: loose parameters collect their data, components
        /// run ComputeData. A call made while solving is ignored.
        /// </summary>
        public void NewSolution(bool expireAllObjects)
        {
            if (_solving)
            {
                return;
            }

            _solving = true;
            try
            {
                foreach (IGH_DocumentObject obj in _objects.ToList())
                {
                    if (obj is IGH_Param param)
                    {
                        param.ClearData();
                        param.CollectData();
                    }
                    else if (obj is GH_Component component)
                    {
                        component.ComputeData();
                    }
                }
            }
            finally
            {
                _solving = false;
            }
        }
    }

    public class GH_UndoUtil
    {
        private readonly List<string> _records = new List<string>();

        /// <summary>The names of the undo records, oldest first.</summary>
        public IList<string> RecordNames => _records.AsReadOnly();

        public Guid RecordEvent(string name)
        {
            _records.Add(name);
            return Guid.NewGuid();
        }

        public Guid RecordAddObjectEvent(string name, IEnumerable<IGH_DocumentObject> objects) => RecordEvent(name);

        public Guid RecordRemoveObjectEvent(string name, IEnumerable<IGH_DocumentObject> objects) => RecordEvent(name);
    }
}
