/*
 * Builds a parts table for callout spots. It supplies column headings and one list of cell strings
 * per column, with the spot order fixing the rows. It also gives a weight string per part and
 * draws the finished grid into the document. Material, density, colour and mass all recurse into
 * block instance definitions and report one shared value, a localized "Varies", or a fallback.
 * Draw expects headers and value lists in the same column order it receives, with each value list
 * at least as long as the first, and adds text objects before a group of grid lines.
 */
namespace galvaVex.AnnotationCommands
{
    internal static class PartsTable
    {
        /// <summary>
        /// Default column set and order; Title and Values both switch on these same members.
        /// </summary>
        public static readonly PartsColumn[] ALL =
        {
            PartsColumn.Num,
            PartsColumn.Name,
            PartsColumn.Layer,
            PartsColumn.Material,
            PartsColumn.Color,
            PartsColumn.Density,
            PartsColumn.Weight,
            PartsColumn.Note
        };

        /// <summary>
        /// The column's localized heading text.
        /// </summary>
        public static string Title(ZensaVan.Localization.Localizer L, PartsColumn column)
        {
            // Any column without its own case, Note included, falls to the default and gets the
            // Note heading.
            switch (column)
            {
                case PartsColumn.Num: return L.STR("Num");
                case PartsColumn.Name: return L.STR("Name");
                case PartsColumn.Layer: return L.STR("Layer");
                case PartsColumn.Material: return L.STR("Material");
                case PartsColumn.Color: return L.STR("Color");
                case PartsColumn.Density: return L.STR("Density");
                case PartsColumn.Weight: return L.STR("Weight");
                default: return L.STR("Note");
            }
        }

        /// <summary>
        /// One column's worth of cells, read from the spots. Order comes from
        /// the spots, so every column lines up row for row.
        /// </summary>
        public static System.Collections.Generic.List<string> Values(
            Rhino.RhinoDoc doc,
            ZensaVan.Localization.Localizer L,
            PartsColumn column,
            System.Collections.Generic.List<CalloutSpot> v_spots,
            System.Collections.Generic.List<string> v_weights)
        {
            // Entry n of every column belongs to spot n. The object lookup gives null when the
            // spot's id is not in the document, and each helper handles that.
            var v_out = new System.Collections.Generic.List<string>(v_spots.Count);
            for (int n_at = 0; n_at < v_spots.Count; n_at++)
            {
                Rhino.DocObjects.RhinoObject obj = doc.Objects.FindId(v_spots[n_at].Id);
                switch (column)
                {
                    case PartsColumn.Num:
                        v_out.Add(v_spots[n_at].Text);
                        break;
                    case PartsColumn.Note:
                        v_out.Add("");
                        break;
                    case PartsColumn.Weight:
                        // Weights are matched by index; rows past the end of a shorter weight list
                        // get "-".
                        v_out.Add(n_at < v_weights.Count ? v_weights[n_at] : "-");
                        break;
                    case PartsColumn.Name:
                        v_out.Add(NameOf(obj, L));
                        break;
                    case PartsColumn.Layer:
                        v_out.Add(LayerOf(doc, obj));
                        break;
                    case PartsColumn.Material:
                        v_out.Add(Gathered(doc, obj, "Material", L));
                        break;
                    case PartsColumn.Density:
                        v_out.Add(Gathered(doc, obj, "Density", L));
                        break;
                    // The Color column lands here, as does any column without its own case.
                    default:
                        v_out.Add(Colour(doc, obj, L));
                        break;
                }
            }
            return v_out;
        }

        static string NameOf(Rhino.DocObjects.RhinoObject obj, ZensaVan.Localization.Localizer L)
        {
            if (obj == null) return L.STR("No name");
            // A block instance is named by its definition, not by its own attribute name.
            if (obj is Rhino.DocObjects.InstanceObject instance) return instance.InstanceDefinition.Name;

            string s_name = obj.Attributes.Name;
            return string.IsNullOrEmpty(s_name) ? L.STR("No name") : s_name;
        }

        static string LayerOf(Rhino.RhinoDoc doc, Rhino.DocObjects.RhinoObject obj)
        {
            // A missing object, or a layer index that finds no layer, gives an empty cell.
            if (obj == null) return "";
            var layer = doc.Layers.FindIndex(obj.Attributes.LayerIndex);
            return layer != null ? layer.FullPath : "";
        }

        /// <summary>
        /// A material or density column reads off the parts themselves,
        /// walking into block instances.
        /// </summary>
        static string Gathered(
            Rhino.RhinoDoc doc,
            Rhino.DocObjects.RhinoObject obj,
            string s_key,
            ZensaVan.Localization.Localizer L)
        {
            var v_found = new System.Collections.Generic.List<string>();
            Walk(doc, obj, s_key, v_found, L);

            // Walk adds "Not assigned" for each part without the key, so one assigned and one
            // unassigned part give "Varies". An empty list arises only from a missing object or a
            // block whose parts cannot be read.
            if (v_found.Count == 0) return L.STR("Not assigned");
            if (v_found.Count == 1) return v_found[0];
            return L.STR("Varies");
        }

        static void Walk(
            Rhino.RhinoDoc doc,
            Rhino.DocObjects.RhinoObject obj,
            string s_key,
            System.Collections.Generic.List<string> v_found,
            ZensaVan.Localization.Localizer L)
        {
            if (obj == null) return;

            if (obj is Rhino.DocObjects.InstanceObject instance)
            {
                // Nested blocks recurse through their own definitions, so only non-instance
                // objects contribute values.
                var v_children = instance.InstanceDefinition.GetObjects();
                if (v_children == null) return;
                foreach (var child in v_children) Walk(doc, child, s_key, v_found, L);
                return;
            }

            // Attribute user text is checked first; the geometry's user text is read only when
            // that is blank or whitespace.
            string s_value = obj.Attributes.GetUserString(s_key);
            if (string.IsNullOrWhiteSpace(s_value))
                s_value = obj.Geometry?.GetUserString(s_key);

            if (string.IsNullOrWhiteSpace(s_value)) s_value = L.STR("Not assigned");
            // Values are kept distinct, so several parts sharing one material count once.
            if (!v_found.Contains(s_value)) v_found.Add(s_value);
        }

        static string Colour(
            Rhino.RhinoDoc doc,
            Rhino.DocObjects.RhinoObject obj,
            ZensaVan.Localization.Localizer L)
        {
            if (obj == null) return "";

            // Instances combine their parts' results as Gathered does: one distinct value is
            // shown, several give Varies, and none gives "Default".
            if (obj is Rhino.DocObjects.InstanceObject instance)
            {
                var v_found = new System.Collections.Generic.List<string>();
                var v_children = instance.InstanceDefinition.GetObjects();
                if (v_children != null)
                {
                    foreach (var child in v_children)
                    {
                        string s = Colour(doc, child, L);
                        if (!v_found.Contains(s)) v_found.Add(s);
                    }
                }
                if (v_found.Count == 0) return "Default";
                return v_found.Count == 1 ? v_found[0] : L.STR("Varies");
            }

            // The cell shows the name of the render material chosen by the object's material
            // source; a parent-sourced material is shown as "Parent" without being resolved.
            switch (obj.Attributes.MaterialSource)
            {
                case Rhino.DocObjects.ObjectMaterialSource.MaterialFromLayer:
                    var layer = doc.Layers.FindIndex(obj.Attributes.LayerIndex);
                    // A missing layer becomes -1, which Named turns into "Default".
                    int n_layer = layer != null ? layer.RenderMaterialIndex : -1;
                    return Named(doc, n_layer);

                case Rhino.DocObjects.ObjectMaterialSource.MaterialFromParent:
                    return "Parent";

                default:
                    return Named(doc, obj.Attributes.MaterialIndex);
            }
        }

        static string Named(Rhino.RhinoDoc doc, int n_at)
        {
            // Negative indices such as -1, indices past the table end and unnamed materials all
            // give "Default".
            if (n_at < 0 || n_at >= doc.Materials.Count) return "Default";
            string s_name = doc.Materials[n_at].Name;
            return string.IsNullOrEmpty(s_name) ? "Default" : s_name;
        }

        // ---------------------------------------------------- weight ---------

        /// <summary>
        /// The part's weight in grams, or in kilograms from 1000 g up.
        /// </summary>
        public static string WeightOf(Rhino.RhinoDoc doc, Rhino.DocObjects.RhinoObject obj, ZensaVan.Localization.Localizer L, int n_digits)
        {
            if (obj == null) return "-";

            // f_scale is a length factor; Mass cubes it to convert volume.
            double f_scale = galvaVex.Utilities.SolidVolume.ToCentimetres(doc);
            double f_mass = Mass(doc, obj, f_scale);
            if (double.IsNaN(f_mass)) return "-";

            // Example: mass 2345.6 with n_digits 1 gives Round(2.3456, 1) = 2.3, shown as "2.3
            // Kg", while 999.96 stays below the switch and shows "1000 g". Math.Round throws for
            // n_digits outside 0 to 15.
            if (f_mass >= 1000.0)
                return System.Math.Round(f_mass / 1000.0, n_digits)
                       .ToString(System.Globalization.CultureInfo.CurrentCulture) + " Kg";

            return System.Math.Round(f_mass, n_digits)
                   .ToString(System.Globalization.CultureInfo.CurrentCulture) + " g";
        }

        /// <summary>
        /// Mass comes from geometry volume times the part's density, summed
        /// over the parts of a block instance.
        /// </summary>
        static double Mass(Rhino.RhinoDoc doc, Rhino.DocObjects.RhinoObject obj, double f_scale)
        {
            // NaN means the mass is unknown and spreads upward. A block with an empty definition,
            // or with any part lacking a parseable density, shows "-" rather than a partial sum.
            if (obj is Rhino.DocObjects.InstanceObject instance)
            {
                var v_children = instance.InstanceDefinition.GetObjects();
                if (v_children == null || v_children.Length == 0) return double.NaN;

                double f_sum = 0;
                foreach (var child in v_children)
                {
                    double f_part = Mass(doc, child, f_scale);
                    if (double.IsNaN(f_part)) return double.NaN;
                    f_sum += f_part;
                }
                // The absolute determinant is the placement's volume scale. For example, a block
                // inserted at uniform scale 2 has determinant 8, so its mass is eight times the
                // definition's.
                return f_sum * System.Math.Abs(instance.InstanceXform.Determinant);
            }

            // Density comes from the attribute user text first, then from the geometry's user
            // text.
            if (!galvaVex.Utilities.DensityLibrary.Parse(obj.Attributes.GetUserString("Density"), out double f_density))
            {
                if (!galvaVex.Utilities.DensityLibrary.Parse(obj.Geometry?.GetUserString("Density"), out f_density))
                    return double.NaN;
            }

            double f_volume = galvaVex.Utilities.SolidVolume.Of(obj);
            // A part with a valid density but no positive volume adds zero rather than making the
            // total unknown.
            if (f_volume <= 0) return 0;

            // Example: volume 1000 with f_scale 0.1 gives 1000 × 0.001 = 1, and a density of 7.85
            // then gives 7.85.
            return f_volume * f_scale * f_scale * f_scale * f_density;
        }

        // ---------------------------------------------------- draw ----------

        /// <summary>
        /// The first row is the heading row. Each column is as wide as the
        /// widest text it carries plus the margin on both sides.
        /// </summary>
        public static System.Collections.Generic.List<System.Guid> Draw(
            Rhino.RhinoDoc doc,
            Rhino.Geometry.Point3d basePoint,
            System.Collections.Generic.List<PartsColumn> v_columns,
            System.Collections.Generic.List<string> v_headers,
            System.Collections.Generic.List<System.Collections.Generic.List<string>> v_values,
            string s_font,
            double f_textHeight,
            double f_lineHeight,
            double f_margin)
        {
            var v_made = new System.Collections.Generic.List<System.Guid>();
            // The returned list holds only the ids of objects actually added.
            if (v_columns.Count == 0 || v_values.Count == 0) return v_made;

            // The row count is the first column's value count plus the heading row.
            int n_rows = v_values[0].Count + 1;
            var style = doc.DimStyles.Current;
            // Asks for a regular face of the named font; Write and Measure keep the style's font
            // when this is null.
            var font = Rhino.DocObjects.Font.FromQuartetProperties(s_font, false, false);

            var v_widths = new double[v_columns.Count];
            for (int n_col = 0; n_col < v_columns.Count; n_col++)
            {
                string s_widest = v_headers[n_col];
                foreach (var s_cell in v_values[n_col])
                {
                    // The widest text is chosen by character count, and only that string is
                    // measured; null cells count as empty. Example: heading "Name" with cells
                    // "Bolt" and "Washer" measures "Washer".
                    if ((s_cell ?? "").Length > s_widest.Length) s_widest = s_cell;
                }
                v_widths[n_col] = Measure(s_widest, style, font, f_textHeight) + (f_margin * 2.0);
            }

            // Rows step down the negative Y axis from basePoint, one line height each.
            var row = new Rhino.Geometry.Vector3d(0, -f_lineHeight, 0);

            // Cells first, left to right by the chosen column order.
            double f_offset = 0;
            for (int n_col = 0; n_col < v_columns.Count; n_col++)
            {
                // Example: widths 20 and 30 put the second column's centre at 20 + 15 = 35.
                double f_centre = f_offset + (v_widths[n_col] / 2.0);

                for (int n_line = 0; n_line < n_rows; n_line++)
                {
                    string s_text = n_line == 0 ? v_headers[n_col] : v_values[n_col][n_line - 1];
                    // A blank cell gets no text object, leaving just the empty grid cell.
                    if (string.IsNullOrWhiteSpace(s_text)) continue;

                    // Centred on the mid-height of its row.
                    var pt = basePoint
                        + new Rhino.Geometry.Vector3d(f_centre, 0, 0)
                        + (row * (n_line + 0.5));

                    // Row n is centred at y = −(n + 0.5) × line height, so with line height 10,
                    // row 2 sits at −25. Text objects are not added to the group.
                    Add(v_made, doc, Write(s_text, pt, style, font, f_textHeight));
                }

                f_offset += v_widths[n_col];
            }

            // Rules after, grouped together.
            int n_group = doc.Groups.Add();
            // Accumulates column widths as the vertical rules are placed; the horizontal rules
            // then use the finished total as their length.
            double f_totalWidth = 0;

            // Left edge, one vertical rule after each column, then a
            // horizontal rule above and below every row.
            Add(v_made, doc, n_group, Rule(doc, basePoint, new Rhino.Geometry.Vector3d(0, 0, 0), row * n_rows));

            for (int n_col = 0; n_col < v_columns.Count; n_col++)
            {
                f_totalWidth += v_widths[n_col];
                Add(v_made, doc, n_group, Rule(doc, basePoint,
                    new Rhino.Geometry.Vector3d(f_totalWidth, 0, 0), row * n_rows));
            }

            // Draws n_rows + 1 horizontal rules, the top edge plus one under each row; for
            // example, 3 rows give lines at y 0, −h, −2h and −3h.
            for (int n_line = 0; n_line <= n_rows; n_line++)
                Add(v_made, doc, n_group, Rule(doc, basePoint, row * n_line,
                    new Rhino.Geometry.Vector3d(f_totalWidth, 0, 0)));

            return v_made;
        }

        static System.Guid Rule(Rhino.RhinoDoc doc, Rhino.Geometry.Point3d basePoint,
            Rhino.Geometry.Vector3d from, Rhino.Geometry.Vector3d along)
        {
            // A failed add returns Guid.Empty, which both Add overloads drop.
            return doc.Objects.AddLine(basePoint + from, basePoint + from + along);
        }

        static System.Guid Write(
            string s_text,
            Rhino.Geometry.Point3d at,
            Rhino.DocObjects.DimensionStyle style,
            Rhino.DocObjects.Font font,
            double f_height)
        {
            var plane = Rhino.Geometry.Plane.WorldXY;
            plane.Origin = at;

            // Text built on world XY at the cell point and centred both ways has its insertion
            // point at the cell centre.
            var entity = Rhino.Geometry.TextEntity.Create(s_text, plane, style, false, 0, 0);
            if (entity == null) return System.Guid.Empty;

            entity.TextHeight = f_height;
            entity.TextHorizontalAlignment = Rhino.DocObjects.TextHorizontalAlignment.Center;
            entity.TextVerticalAlignment = Rhino.DocObjects.TextVerticalAlignment.Middle;
            if (font != null) entity.Font = font;

            return Rhino.RhinoDoc.ActiveDoc.Objects.AddText(entity);
        }

        static double Measure(string s_text, Rhino.DocObjects.DimensionStyle style, Rhino.DocObjects.Font font, double f_height)
        {
            if (string.IsNullOrEmpty(s_text)) return 0;

            var entity = Rhino.Geometry.TextEntity.Create(s_text, Rhino.Geometry.Plane.WorldXY, style, false, 0, 0);
            if (entity == null) return 0;

            entity.TextHeight = f_height;
            if (font != null) entity.Font = font;

            // Width is the bounding box's X extent, using the same style, height and font as
            // Write; an invalid box or failed creation measures 0.
            var bounds = entity.GetBoundingBox(Rhino.Geometry.Plane.WorldXY);
            return bounds.IsValid ? bounds.Max.X - bounds.Min.X : 0;
        }

        static void Add(System.Collections.Generic.List<System.Guid> v_made, Rhino.RhinoDoc doc, System.Guid id)
        {
            if (id != System.Guid.Empty) v_made.Add(id);
        }

        /// <summary>
        /// Failed additions never reach the group or the returned list.
        /// </summary>
        static void Add(System.Collections.Generic.List<System.Guid> v_made, Rhino.RhinoDoc doc, int n_group, System.Guid id)
        {
            if (id == System.Guid.Empty) return;
            doc.Groups.AddToGroup(n_group, id);
            v_made.Add(id);
        }
    }
}
