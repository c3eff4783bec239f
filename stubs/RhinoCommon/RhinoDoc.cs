// Stand-in for RhinoCommon's Rhino.RhinoDoc: only the members this project calls; the document lives in memory.
using System;
using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;

namespace Rhino
{
    public partial class RhinoDoc : IDisposable
    {
        static uint s_nextSerial = 1;
        static readonly List<RhinoDoc> s_docs = new List<RhinoDoc>();
        static RhinoDoc s_active;

        /// <summary>The document commands work on. Like Rhino, there always is one: a new empty one is made when none is open.</summary>
        public static RhinoDoc ActiveDoc => s_active ?? Create();

        static void SetActive(RhinoDoc doc)
        {
            if (ReferenceEquals(s_active, doc)) return;
            s_active = doc;
        }

        /// <summary>Makes a new empty document and makes it the active one (tests and hosts use this).</summary>
        public static RhinoDoc Create(string modelTemplateFileName = null)
        {
            // The template file name is never read here (CreateHeadless's is not either), so every
            // new document starts empty with this stub's defaults; in RhinoCommon that argument
            // names a model whose settings the new document starts from.
            var doc = new RhinoDoc(false);
            SetActive(doc);
            return doc;
        }

        /// <summary>Makes a new empty document that is not the active one.</summary>
        public static RhinoDoc CreateHeadless(string file3dmTemplatePath) => new RhinoDoc(true);

        RhinoDoc(bool headless)
        {
            IsHeadless = headless;
            RuntimeSerialNumber = s_nextSerial++;
            s_docs.Add(this);
            Objects = new ObjectTable(this);
            Layers = new LayerTable(this);
            Groups = new GroupTable(this);
            Materials = new MaterialTable(this);
            InstanceDefinitions = new InstanceDefinitionTable(this);
            DimStyles = new DimStyleTable();
            Fonts = new FontTable();
            NamedViews = new NamedViewTable();
            NamedPositions = new NamedPositionTable();
            Bitmaps = new BitmapTable();
            Strings = new StringTable(this);
            Worksession = new Worksession(this);
        }

        public uint RuntimeSerialNumber { get; }
        public bool IsHeadless { get; }

        public ObjectTable Objects { get; }
        public LayerTable Layers { get; }
        public GroupTable Groups { get; }
        public MaterialTable Materials { get; }
        public InstanceDefinitionTable InstanceDefinitions { get; }
        public DimStyleTable DimStyles { get; }
        public FontTable Fonts { get; }
        public NamedViewTable NamedViews { get; }
        public NamedPositionTable NamedPositions { get; }
        public BitmapTable Bitmaps { get; }
        public StringTable Strings { get; }
        public Worksession Worksession { get; }

        public string Name { get; set; } = "";
        public string Path { get; set; } = "";
        public bool Modified { get; set; }

        public double ModelAbsoluteTolerance { get; set; } = 0.001;
        public double ModelAngleToleranceRadians { get; set; } = Math.PI / 180.0;
        public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Millimeters;
        public double PageAbsoluteTolerance { get; set; } = 0.001;
        public UnitSystem PageUnitSystem { get; set; } = UnitSystem.Millimeters;
        public bool LayoutSpaceAnnotationScalingEnabled { get; set; } = true;

        public ObjectAttributes CreateDefaultAttributes()
            => new ObjectAttributes { LayerIndex = Layers.CurrentLayerIndex };

        public string GetUnitSystemName(bool modelUnits, bool capitalize, bool singular, bool abbreviate)
        {
            string s = UnitNames.Name(modelUnits ? ModelUnitSystem : PageUnitSystem, singular, abbreviate);
            if (capitalize && s.Length > 0) s = char.ToUpperInvariant(s[0]) + s.Substring(1);
            return s;
        }

        // ---- undo: records are numbered and nested; nothing is actually undone ----
        uint m_nextUndo = 1;
        readonly Stack<uint> m_undo = new Stack<uint>();

        public bool UndoRecordingIsActive => m_undo.Count > 0;
        public uint CurrentUndoRecordSerialNumber => m_undo.Count > 0 ? m_undo.Peek() : 0;

        public uint BeginUndoRecord(string description)
        {
            uint sn = m_nextUndo++;
            m_undo.Push(sn);
            return sn;
        }

        public bool EndUndoRecord(uint undoRecordSerialNumber)
        {
            if (m_undo.Count == 0 || !m_undo.Contains(undoRecordSerialNumber)) return false;
            while (m_undo.Count > 0 && m_undo.Pop() != undoRecordSerialNumber) { }
            return true;
        }

        // ---- files: no 3dm writer here; a plain text listing of the objects is written instead ----
        public bool WriteFile(string path, Rhino.FileIO.FileWriteOptions options) => WriteListing(path);
        public bool Export(string filePath) => WriteListing(filePath);
        public bool Export(string filePath, Rhino.Collections.ArchivableDictionary options) => WriteListing(filePath);
        public bool SaveAs(string file3dmPath) { if (!WriteListing(file3dmPath)) return false; Path = file3dmPath; Name = System.IO.Path.GetFileName(file3dmPath); Modified = false; return true; }
        public bool Save() => !string.IsNullOrEmpty(Path) && SaveAs(Path);

        bool WriteListing(string path)
        {
            if (string.IsNullOrEmpty(path)) return false;
            try
            {
                var lines = new List<string> { "stand-in document listing" };
                foreach (RhinoObject o in Objects)
                    lines.Add(o.ObjectType + " " + o.Id);
                System.IO.File.WriteAllLines(path, lines);
                return true;
            }
            catch (Exception) { return false; }
        }

        bool m_disposed;
        public void Dispose()
        {
            if (m_disposed) return;
            if (!IsHeadless) CloseDocument?.Invoke(null, new DocumentEventArgs(this));
            m_disposed = true;
            s_docs.Remove(this);
            if (ReferenceEquals(s_active, this)) SetActive(null);
        }

        // ---- static events raised by the tables ----
        public static event EventHandler<DocumentEventArgs> CloseDocument;
        public static event EventHandler<RhinoObjectEventArgs> AddRhinoObject;
        public static event EventHandler<RhinoObjectEventArgs> DeleteRhinoObject;
        public static event EventHandler<RhinoObjectEventArgs> UndeleteRhinoObject;
        public static event EventHandler<RhinoReplaceObjectEventArgs> ReplaceRhinoObject;
        public static event EventHandler<RhinoModifyObjectAttributesEventArgs> ModifyObjectAttributes;
        public static event EventHandler<RhinoObjectSelectionEventArgs> SelectObjects;
        public static event EventHandler<RhinoObjectSelectionEventArgs> DeselectObjects;
        public static event EventHandler<RhinoDeselectAllObjectsEventArgs> DeselectAllObjects;

        internal void OnAdd(RhinoObject o) { Modified = true; AddRhinoObject?.Invoke(this, new RhinoObjectEventArgs(o)); }
        internal void OnDelete(RhinoObject o) { Modified = true; DeleteRhinoObject?.Invoke(this, new RhinoObjectEventArgs(o)); }
        internal void OnReplace(RhinoObject oldObject, RhinoObject newObject) { Modified = true; ReplaceRhinoObject?.Invoke(this, new RhinoReplaceObjectEventArgs(oldObject, newObject)); }
        internal void OnModifyAttributes(RhinoObject o) { Modified = true; ModifyObjectAttributes?.Invoke(this, new RhinoModifyObjectAttributesEventArgs(o)); }
        internal void OnSelect(bool selected)
        {
            var args = new RhinoObjectSelectionEventArgs();
            if (selected) SelectObjects?.Invoke(this, args); else DeselectObjects?.Invoke(this, args);
        }
        internal void OnDeselectAll() => DeselectAllObjects?.Invoke(this, new RhinoDeselectAllObjectsEventArgs());
    }

    /// <summary>English unit names, as the document's GetUnitSystemName gives them.</summary>
    static class UnitNames
    {
        public static string Name(UnitSystem u, bool singular, bool abbreviate)
        {
            string plural, single, abbr;
            switch (u)
            {
                case UnitSystem.Angstroms: plural = "angstroms"; single = "angstrom"; abbr = "A"; break;
                case UnitSystem.Nanometers: plural = "nanometers"; single = "nanometer"; abbr = "nm"; break;
                case UnitSystem.Microns: plural = "microns"; single = "micron"; abbr = "um"; break;
                case UnitSystem.Millimeters: plural = "millimeters"; single = "millimeter"; abbr = "mm"; break;
                case UnitSystem.Centimeters: plural = "centimeters"; single = "centimeter"; abbr = "cm"; break;
                case UnitSystem.Decimeters: plural = "decimeters"; single = "decimeter"; abbr = "dm"; break;
                case UnitSystem.Meters: plural = "meters"; single = "meter"; abbr = "m"; break;
                case UnitSystem.Dekameters: plural = "dekameters"; single = "dekameter"; abbr = "dam"; break;
                case UnitSystem.Hectometers: plural = "hectometers"; single = "hectometer"; abbr = "hm"; break;
                case UnitSystem.Kilometers: plural = "kilometers"; single = "kilometer"; abbr = "km"; break;
                case UnitSystem.Megameters: plural = "megameters"; single = "megameter"; abbr = "Mm"; break;
                case UnitSystem.Gigameters: plural = "gigameters"; single = "gigameter"; abbr = "Gm"; break;
                case UnitSystem.Microinches: plural = "microinches"; single = "microinch"; abbr = "uin"; break;
                case UnitSystem.Mils: plural = "mils"; single = "mil"; abbr = "mil"; break;
                case UnitSystem.Inches: plural = "inches"; single = "inch"; abbr = "in"; break;
                case UnitSystem.Feet: plural = "feet"; single = "foot"; abbr = "ft"; break;
                case UnitSystem.Yards: plural = "yards"; single = "yard"; abbr = "yd"; break;
                case UnitSystem.Miles: plural = "miles"; single = "mile"; abbr = "mi"; break;
                case UnitSystem.PrinterPoints: plural = "points"; single = "point"; abbr = "pt"; break;
                case UnitSystem.PrinterPicas: plural = "picas"; single = "pica"; abbr = "pc"; break;
                case UnitSystem.NauticalMiles: plural = "nautical miles"; single = "nautical mile"; abbr = "nmi"; break;
                case UnitSystem.AstronomicalUnits: plural = "astronomical units"; single = "astronomical unit"; abbr = "au"; break;
                case UnitSystem.LightYears: plural = "light years"; single = "light year"; abbr = "ly"; break;
                case UnitSystem.Parsecs: plural = "parsecs"; single = "parsec"; abbr = "pc"; break;
                case UnitSystem.CustomUnits: plural = "custom units"; single = "custom unit"; abbr = "cu"; break;
                default: plural = "none"; single = "none"; abbr = ""; break;
            }
            return abbreviate ? abbr : singular ? single : plural;
        }
    }
}
