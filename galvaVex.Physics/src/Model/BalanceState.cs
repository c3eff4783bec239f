using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Rhino;

namespace galvaVex.Physics.Model
{
    /// <summary>
    /// The simulation's full definition, kept in the document's string table under
    /// <see cref="SECTION"/>.
    ///
    /// It holds:
    ///   - <b>Targets</b> - the objects that take part in the simulation.
    ///   - Fixed - the subset held in place.
    ///   - Density and Friction - per-object values.
    ///   - Loads - the external loads.
    ///   - the gadget window's own parameters, stored as key/value options.
    ///
    /// Motion is never stored. This object describes the problem to solve.
    /// </summary>
    public class BalanceState
    {
        /// <summary>String-table section.</summary>
        public const string SECTION = "lorneVo:BalanceSim";

        /// <summary>Keys within the section.</summary>
        private const string KEY_TARGETS = "Targets";
        private const string KEY_FIXED   = "Fixed";
        private const string KEY_DENSITY = "Density";
        private const string KEY_FRICTION = "Friction";
        private const string KEY_LOADS   = "Loads";
        private const string KEY_OPTIONS = "Options";

        /// <summary>Separator between entries, and between the fields of one load.</summary>
        private const string DELIMITER = "//";
        private const char   FIELD = '|';

        public readonly List<Guid> Targets = new List<Guid>();
        public readonly List<Guid> Fixed   = new List<Guid>();
        public readonly Dictionary<Guid, double> Density  = new Dictionary<Guid, double>();
        public readonly Dictionary<Guid, double> Friction = new Dictionary<Guid, double>();
        public readonly List<ExternalLoad> Loads = new List<ExternalLoad>();

        private readonly Dictionary<string, string> _options =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public bool HasAnything
        {
            get
            {
                // Fixed, Density and Friction are not counted, so those values alone do not make
                // the state non-empty.
                return Targets.Count > 0 || Loads.Count > 0 || _options.Count > 0;
            }
        }


        /// <summary>Reads one parameter as an integer, or its fallback when it was never saved.</summary>
        public int GetInt(string s_key, int n_fallback)
        {
            string raw;
            int value;
            return _options.TryGetValue(s_key, out raw)
                && int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out value)
                ? value : n_fallback;
        }

        /// <summary>Reads one parameter as a number.</summary>
        public double GetDouble(string s_key, double f_fallback)
        {
            string raw;
            double value;
            return _options.TryGetValue(s_key, out raw)
                && double.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out value)
                ? value : f_fallback;
        }

        /// <summary>Reads one parameter as a yes/no flag.</summary>
        public bool GetBool(string s_key, bool b_fallback)
        {
            string raw;
            bool value;
            return _options.TryGetValue(s_key, out raw)
                && bool.TryParse(raw, out value)
                ? value : b_fallback;
        }

        /// <summary>Stores one parameter as an integer.</summary>
        public void Set(string s_key, int n_value)
        {
            _options[s_key] = n_value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Stores one parameter as a number.</summary>
        public void Set(string s_key, double f_value)
        {
            _options[s_key] = f_value.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>Stores one parameter as a yes/no flag.</summary>
        public void Set(string s_key, bool b_value)
        {
            _options[s_key] = b_value ? "True" : "False";
        }


        /// <summary>
        /// Whether this document carries a simulation at all.
        /// </summary>
        public static bool Exists(RhinoDoc p_doc)
        {
            if (p_doc == null)
            {
                return false;
            }

            // Any one of the six keys being non-empty counts, so a document holding only options
            // or only loads still reports a simulation.
            foreach (string key in new[] { KEY_TARGETS, KEY_FIXED, KEY_DENSITY,
                                           KEY_FRICTION, KEY_LOADS, KEY_OPTIONS })
            {
                if (Value(p_doc, key).Length > 0)
                {
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>Reads the whole simulation definition out of a document (empty if it has none).</summary>
        public static BalanceState Read(RhinoDoc p_doc)
        {
            var state = new BalanceState();
            if (p_doc == null)
            {
                return state;
            }

            ReadIds(Value(p_doc, KEY_TARGETS), state.Targets);
            ReadIds(Value(p_doc, KEY_FIXED), state.Fixed);
            ReadPairs(Value(p_doc, KEY_DENSITY), state.Density);
            ReadPairs(Value(p_doc, KEY_FRICTION), state.Friction);
            ReadLoads(Value(p_doc, KEY_LOADS), state.Loads);
            ReadOptions(Value(p_doc, KEY_OPTIONS), state._options);

            return state;
        }

        /// <summary>
        /// Writes the definition back, returning whether anything changed. A value identical to
        /// the one already stored is left alone, so an idle document stays clean for its save
        /// prompt.
        /// </summary>
        public static bool Write(RhinoDoc p_doc, BalanceState p_state)
        {
            bool any = false;
            // Nothing is written when either argument is null, and the result is then false.
            if (p_doc == null || p_state == null)
            {
                return false;
            }

            // Non-short-circuit | on purpose: every key is written even after one reports a
            // change; with || the keys after the first change would never be stored.
            return any
                 | Put(p_doc, KEY_TARGETS, WriteIds(p_state.Targets))
                 | Put(p_doc, KEY_FIXED, WriteIds(p_state.Fixed))
                 | Put(p_doc, KEY_DENSITY, WritePairs(p_state.Density))
                 | Put(p_doc, KEY_FRICTION, WritePairs(p_state.Friction))
                 | Put(p_doc, KEY_LOADS, WriteLoads(p_state.Loads))
                 | Put(p_doc, KEY_OPTIONS, WriteOptions(p_state._options));
        }

        /// <summary>One value of the gadget's section, empty if unset.</summary>
        private static string Value(RhinoDoc p_doc, string s_key)
        {
            // A failing string-table lookup is treated the same as an unset key, so readers never
            // throw and simply see an empty value.
            try
            {
                return p_doc.Strings.GetValue(SECTION, s_key) ?? "";
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// One value of the section, written only when it differs, so the document is not
        /// dirtied when nothing changed. An empty value deletes the key.
        /// </summary>
        private static bool Put(RhinoDoc p_doc, string s_key, string s_value)
        {
            string current = Value(p_doc, s_key);
            string next = s_value ?? "";
            // Ordinal comparison against the stored text: an unchanged value is not rewritten, so
            // the document is not marked modified.
            if (string.Equals(current, next, StringComparison.Ordinal))
            {
                return false;
            }

            try
            {
                // Empty output, such as an empty list or table, removes the key instead of storing
                // an empty string, so Exists stays false for a cleared simulation.
                if (next.Length == 0)
                {
                    p_doc.Strings.Delete(SECTION, s_key);
                }
                else
                {
                    p_doc.Strings.SetString(SECTION, s_key, next);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        //  A list of object ids: "guid//guid//guid" ----------------------------------------

        /// <summary>Writes object ids as one delimited string.</summary>
        private static string WriteIds(IList<Guid> v_ids)
        {
            var sb = new StringBuilder();
            foreach (Guid id in v_ids)
            {
                if (sb.Length > 0)
                {
                    sb.Append(DELIMITER);
                }

                // "N" format is 32 hex digits without dashes, which can never contain the "//"
                // delimiter or the ':' of a pair.
                sb.Append(id.ToString("N"));
            }

            return sb.ToString();
        }

        /// <summary>Reads object ids out of one delimited string.</summary>
        private static void ReadIds(string s_raw, List<Guid> v_into)
        {
            foreach (string token in Split(s_raw))
            {
                Guid id;
                // Empty ids and repeats are dropped, so Targets and Fixed come back free of
                // duplicates even from a hand-edited string.
                if (Guid.TryParse(token, out id) && id != Guid.Empty && !v_into.Contains(id))
                {
                    v_into.Add(id);
                }
            }
        }

        //  A table of id -> number: "guid:value//guid:value" ------------------------------

        /// <summary>Writes an id-to-number table as one delimited string.</summary>
        private static string WritePairs(Dictionary<Guid, double> p_table)
        {
            var sb = new StringBuilder();
            foreach (var entry in p_table)
            {
                if (sb.Length > 0)
                {
                    sb.Append(DELIMITER);
                }

                sb.Append(entry.Key.ToString("N")).Append(':').Append(Number(entry.Value));
            }

            return sb.ToString();
        }

        /// <summary>Reads an id-to-number table out of one delimited string.</summary>
        private static void ReadPairs(string s_raw, Dictionary<Guid, double> p_into)
        {
            foreach (string token in Split(s_raw))
            {
                // LastIndexOf keeps the split on the final colon; sep > 0 and sep < Length - 1
                // reject an entry with an empty id or an empty number.
                int sep = token.LastIndexOf(':');
                Guid id;
                double value;
                if (sep > 0 && sep < token.Length - 1
                    && Guid.TryParse(token.Substring(0, sep), out id)
                    && TryNumber(token.Substring(sep + 1), out value))
                {
                    // A later entry for the same id overwrites an earlier one.
                    p_into[id] = value;
                }
            }
        }

        //  Loads: "x,y,z|x,y,z|N|name" ----------------------------------------------------

        /// <summary>Writes the list of external loads as one delimited string.</summary>
        private static string WriteLoads(IList<ExternalLoad> v_loads)
        {
            var sb = new StringBuilder();
            foreach (ExternalLoad load in v_loads)
            {
                // Loads with an unset point or direction are skipped on write, so they are lost
                // after a round trip; Newton itself is not checked here.
                if (load == null || !load.Point.IsValid || !load.Direction.IsValid)
                {
                    continue;
                }

                if (sb.Length > 0)
                {
                    sb.Append(DELIMITER);
                }

                sb.Append(Number(load.Point.X)).Append(',').Append(Number(load.Point.Y)).Append(',')
                  .Append(Number(load.Point.Z)).Append(FIELD)
                  .Append(Number(load.Direction.X)).Append(',').Append(Number(load.Direction.Y)).Append(',')
                  .Append(Number(load.Direction.Z)).Append(FIELD)
                  .Append(Number(load.Newton)).Append(FIELD)
                  .Append((load.Name ?? "").Replace(FIELD, '/').Replace(DELIMITER, "/"));
            }

            return sb.ToString();
        }

        /// <summary>Reads the list of external loads out of one delimited string.</summary>
        private static void ReadLoads(string s_raw, List<ExternalLoad> v_into)
        {
            foreach (string token in Split(s_raw))
            {
                string[] parts = token.Split(FIELD);
                double px, py, pz, dx, dy, dz, amount;
                // The name field is optional; a token with only point, direction and magnitude
                // reads back with an empty name, and any malformed entry is skipped.
                if (parts.Length >= 3
                    && TryPoint(parts[0], out px, out py, out pz)
                    && TryPoint(parts[1], out dx, out dy, out dz)
                    && TryNumber(parts[2], out amount))
                {
                    v_into.Add(new ExternalLoad
                    {
                        Point     = new Rhino.Geometry.Point3d(px, py, pz),
                        Direction = new Rhino.Geometry.Vector3d(dx, dy, dz),
                        Newton    = amount,
                        Name      = parts.Length > 3 ? parts[3] : ""
                    });
                }
            }
        }

        //  Options: "key=value//key=value" -------------------------------------------------

        /// <summary>Writes the parameter list as one delimited string.</summary>
        private static string WriteOptions(Dictionary<string, string> p_options)
        {
            var sb = new StringBuilder();
            foreach (var option in p_options)
            {
                if (sb.Length > 0)
                {
                    sb.Append(DELIMITER);
                }

                // Keys and values are written as given; a value containing "//" would split into
                // separate entries on read.
                sb.Append(option.Key).Append('=').Append(option.Value);
            }

            return sb.ToString();
        }

        /// <summary>Reads the parameter list out of one delimited string.</summary>
        private static void ReadOptions(string s_raw, Dictionary<string, string> p_into)
        {
            foreach (string token in Split(s_raw))
            {
                // IndexOf finds the first '=', so a value may contain '=' but a key may not; an
                // entry with an empty key is ignored.
                int sep = token.IndexOf('=');
                if (sep > 0)
                {
                    // Only the key is trimmed; the value keeps its whitespace exactly.
                    p_into[token.Substring(0, sep).Trim()] = token.Substring(sep + 1);
                }
            }
        }

        //  Shared parsing -----------------------------------------------------------------

        /// <summary>Parses one comma-separated x, y, z triple, false on malformed input.</summary>
        private static bool TryPoint(string s_raw, out double f_x, out double f_y, out double f_z)
        {
            f_x = f_y = f_z = 0;
            string[] parts = s_raw.Split(',');
            return parts.Length == 3
                && TryNumber(parts[0], out f_x)
                && TryNumber(parts[1], out f_y)
                && TryNumber(parts[2], out f_z);
        }

        /// <summary>Formats a number invariant-culture, round-trip precise.</summary>
        private static string Number(double f_value)
        {
            return f_value.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>Parses a number invariant-culture, false on malformed input.</summary>
        private static bool TryNumber(string s_raw, out double f_value)
        {
            return double.TryParse(s_raw, NumberStyles.Float,
                CultureInfo.InvariantCulture, out f_value);
        }

        /// <summary>Splits a stored string into its non-empty tokens.</summary>
        private static string[] Split(string s_raw)
        {
            // RemoveEmptyEntries drops the empty pieces left by doubled or trailing delimiters; a
            // blank or null input gives no tokens.
            return string.IsNullOrWhiteSpace(s_raw)
                ? new string[0]
                : s_raw.Split(new[] { DELIMITER }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    /// <summary>
    /// One external load: a point, a direction and a magnitude in newton, with an optional name.
    /// </summary>
    public class ExternalLoad
    {
        public Rhino.Geometry.Point3d  Point     = Rhino.Geometry.Point3d.Unset;
        public Rhino.Geometry.Vector3d Direction = Rhino.Geometry.Vector3d.Unset;
        public double Newton;
        public string Name = "";

        /// <summary>A load with nothing to push with, or nowhere to push it from, is not a load.</summary>
        public bool IsActive
        {
            get
            {
                return Newton > 0 && Point.IsValid && Direction.IsValid && !Direction.IsZero;
            }
        }


        /// <summary>
        /// The direction as a force vector: unit direction times newton. A direction that cannot
        /// be unitized gives a zero vector.
        /// </summary>
        public Rhino.Geometry.Vector3d Vector
        {
            get
            {
                Rhino.Geometry.Vector3d direction = Direction;
                // Unitize works on a copy, so Direction itself stays unscaled; a zero or invalid
                // direction gives a zero force.
                if (!direction.Unitize())
                {
                    return Rhino.Geometry.Vector3d.Zero;
                }

                return direction * Newton;
            }
        }

        /// <summary>An independent copy.</summary>
        public ExternalLoad Duplicate()
        {
            return new ExternalLoad
            {
                Point     = Point,
                Direction = Direction,
                Newton    = Newton,
                Name      = Name
            };
        }
    }
}
