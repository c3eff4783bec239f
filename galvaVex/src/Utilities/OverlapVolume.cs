using ZensaVan.Utilities;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace galvaVex.Utilities
{
  /// <summary>The volume of stacked solids, measured layer by layer: each layer's crosscut area at its
  /// middle, times its thickness. Where solids overlap within a crosscut, the overlap counts once.</summary>
  ///
  /// <remarks>A triangle that only touches the plane from one side opens no segment in the crosscut;
  /// only a triangle with vertices strictly on both sides of the plane contributes.</remarks>
  internal static class OverlapVolume
  {
    private const string SECTION = "volumeoverlapped";
    private const string KEY_STEP = "step";
    private const string KEY_MESH = "meshlevel";

    /// <summary>The divisors of the geometry's diagonal that give each named mesh level its absolute
    /// mesh tolerance, from coarse to fine.</summary>
    public static readonly double[] MESH_DIVISORS = new double[] { 1000, 5000, 20000, 50000 };

    public const int MESH_DEFAULT = 1;

    /// <summary>The one level past the named four: the document's analysis mesh settings, else Rhino's
    /// DefaultAnalysisMesh.</summary>
    public static readonly int MESH_CUSTOM = MESH_DIVISORS.Length;

    /// <summary>The SubD mesh density used at each named level.</summary>
    private static readonly int[] SUBD_DENSITY = new[] { 3, 4, 5, 6 };

    /// <summary>How the geometry is meshed, and the key that names it: a measure under a different key
    /// meshes the geometry again.</summary>
    public class MeshRecipe
    {
      public string Key;
      public MeshingParameters Parameters;
      public int SubDDensity;
      public SubDDisplayParameters SubDParameters;
    }

    /// <summary>Filled layers out of the total, written by the parallel sections as they finish,
    /// and read by the dialog's progress bar while they do.</summary>
    public class Tally
    {
      public int Done;
      public int Total;
    }

    /// <summary>The remembered mesh level, or the default when the stored one is out of range.</summary>
    public static int SavedMeshLevel()
    {
      // A stored level outside 0 to MESH_CUSTOM falls back to MESH_DEFAULT rather than indexing
      // past the divisor table.
      int level = UTL.GetSetting(IniPath, SECTION, KEY_MESH, MESH_DEFAULT);
      return level >= 0 && level <= MESH_CUSTOM ? level : MESH_DEFAULT;
    }

    /// <summary>The document's own analysis mesh settings, else Rhino's default analysis mesh, under a
    /// key that encodes them.</summary>
    public static MeshRecipe Custom(RhinoDoc doc)
    {
      // The key embeds the encoded parameters, so editing the document's analysis mesh settings
      // changes the key and forces a remesh on the next measure.
      MeshingParameters parameters = doc.GetAnalysisMeshingParameters() ?? MeshingParameters.DefaultAnalysisMesh;
      return new MeshRecipe
      {
        Key = "custom:" + parameters.ToEncodedString(),
        Parameters = parameters,
        SubDParameters = parameters.SubDDisplayParameters()
      };
    }

    public static void RememberMeshLevel(int n_level)
    {
      UTL.SaveSetting(IniPath, SECTION, KEY_MESH, n_level);
    }

    private static string IniPath => Path.Combine(UTL.GalvaVexDirectory(), "galvaVex.ini");

    /// <summary>
    /// The step defaults to 0.5 in model units when nothing is stored yet.
    /// </summary>
    public static double SavedStep() => UTL.GetSetting(IniPath, SECTION, KEY_STEP, 0.5);

    /// <summary>
    /// Written in the invariant culture so a decimal comma locale does not store a value the reader
    /// cannot parse.
    /// </summary>
    public static void RememberStep(double f_step) => UTL.SaveSetting(IniPath, SECTION, KEY_STEP,
      f_step.ToString(CultureInfo.InvariantCulture));

    /// <remarks>Full steps are counted with a small allowance, so a height that is a whole number of
    /// steps is not given an extra, near-zero layer by float fuzz.</remarks>
    public static int LayerCount(double f_height, double f_step)
    {
      // A non-positive step or height gives no layers, which keeps the division below away from
      // zero and negatives.
      if (f_step <= 0 || f_height <= 0) return 0;
      // Example: height 2.0 and step 0.5 give 4.0 plus fuzz, floored to 4 full steps, and the
      // remainder near zero adds no fifth layer.
      int full = (int)Math.Floor(f_height / f_step + 1e-9);
      double remainder = f_height - full * f_step;
      // At least one layer is always reported for a positive height, even when it is thinner than
      // one step.
      return Math.Max(1, full + (remainder > f_height * 1e-9 ? 1 : 0));
    }

    /// <summary>What selection measured: the solids themselves, kept as shapes so the geometry
    /// can be meshed again per recipe without anything coming back to the document. The triangle
    /// soup is kept until the recipe changes, so meshing once and crosscutting many times is
    /// the difference between usable and not.</summary>
    public class Solids
    {
      private readonly List<GeometryBase> _shapes = new List<GeometryBase>();
      private Soup _soup;
      private string _soupKey; //the recipe the cached soup was meshed under; a new one remeasures

      public Solids(IEnumerable<RhinoObject> v_objects)
      {
        BoundingBox overall = BoundingBox.Empty;
        foreach (RhinoObject rhinoobject in v_objects)
        {
          // Objects with no geometry are skipped; they add neither a shape nor bounding box
          // extent.
          if (rhinoobject?.Geometry is not GeometryBase geometry) continue;
          // A duplicate is kept so later meshing never reads or alters the document's own
          // geometry.
          _shapes.Add(geometry.Duplicate());
          overall.Union(geometry.GetBoundingBox(true));
        }
        // An empty selection leaves the box invalid, and height and diagonal read as zero.
        Height = overall.IsValid ? overall.Max.Z - overall.Min.Z : 0;
        Diagonal = overall.IsValid ? overall.Diagonal.Length : 0;
      }

      public int Count => _shapes.Count;

      /// <remarks>The world-Z extent of the selection's bounding box.</remarks>
      public double Height { get; }

      public double Diagonal { get; }

      public int Triangles => _soup?.Count ?? 0;

      /// <remarks>The absolute mesh tolerance: the geometry's diagonal over the divisor of the given
      /// level, the level clamped to the named ones.</remarks>
      public double Tolerance(int n_level) => Diagonal
        / MESH_DIVISORS[Math.Max(0, Math.Min(MESH_DIVISORS.Length - 1, n_level))];

      /// <summary>The recipe of a named level: the absolute tolerance computed above, RelativeTolerance
      /// and GridAngle at zero, a refined grid and JaggedSeams off, and the level's SubD density.</summary>
      public MeshRecipe Preset(int n_level)
      {
        // Clamped so a custom or stray level still indexes both the divisor and SubD density
        // tables.
        n_level = Math.Max(0, Math.Min(MESH_DIVISORS.Length - 1, n_level));
        return new MeshRecipe
        {
          Key = "level:" + n_level,
          Parameters = new MeshingParameters
          {
            Tolerance = Tolerance(n_level),
            RelativeTolerance = 0,
            GridAngle = 0,
            RefineGrid = true,
            JaggedSeams = false,
          },
          SubDDensity = SUBD_DENSITY[n_level],
        };
      }

      /// <summary>The stacked volume under one step: the soup is rebuilt when the recipe changes,
      /// then each layer's crosscut is taken at its middle and multiplied by its thickness.</summary>
      public double Measure(double f_step, MeshRecipe recipe, CancellationToken token, Tally tally)
      {
        if (_soup == null || _soupKey != recipe.Key)
        {
          _soup = null; //dropped before remeshing, so a cancelled remeasure cannot serve the old one
          _soup = Soup.From(_shapes, recipe, token);
          _soupKey = recipe.Key;
        }
        // No triangles means nothing meshed, reported as NaN rather than a volume of zero.
        if (_soup.Count == 0) return double.NaN;

        // Layers follow the soup's own Z range, which can differ from the bounding box height
        // shown in the dialog.
        Layers layers = Layers.Of(_soup, f_step);
        List<int>[] members = layers.Members(_soup);
        double[] area = new double[layers.Count];
        tally.Total = layers.Count;
        // Each layer writes only its own area slot, so the parallel bodies need no locking; the
        // sum is taken afterwards in order.
        Parallel.For(0, layers.Count, new ParallelOptions { CancellationToken = token }, k =>
        {
          area[k] = Section.Area(_soup, members[k], layers.Middle[k]);
          Interlocked.Increment(ref tally.Done); //read by the dialog's progress bar while it runs
        });
        double f_volume = 0;
        for (int k = 0; k < layers.Count; k++) f_volume += area[k] * layers.Thickness[k];
        return f_volume;
      }
    }

    /// <summary>One triangle soup holding every solid: nine coordinates per triangle and the index of
    /// the solid that owns it, with no shared vertices, so each solid's crosscut can be told apart
    /// from its neighbours'.</summary>
    private class Soup
    {
      public double[] Xyz;
      public int[] Owner;
      public int Count;
      public double Bottom;
      public double Top;

      public static Soup From(List<GeometryBase> v_shapes, MeshRecipe recipe, CancellationToken token)
      {
        Mesh[] v_meshes = new Mesh[v_shapes.Count];
        // Each shape meshes into its own slot; a shape that cannot be meshed leaves null and is
        // skipped below.
        Parallel.For(0, v_shapes.Count, new ParallelOptions { CancellationToken = token }, k =>
        {
          v_meshes[k] = ToMesh(v_shapes[k], recipe);
        });

        // Counting first sizes the arrays exactly: a quad becomes two triangles, a triangle one.
        int n_capacity = 0;
        foreach (Mesh mesh in v_meshes)
        {
          if (mesh == null) continue;
          foreach (MeshFace face in mesh.Faces) n_capacity += face.IsQuad ? 2 : 1;
        }

        Soup soup = new Soup
        {
          Xyz = new double[n_capacity * 9],
          Owner = new int[n_capacity],
          Bottom = double.MaxValue,
          Top = double.MinValue,
        };
        for (int k = 0; k < v_meshes.Length; k++)
        {
          Mesh mesh = v_meshes[k];
          if (mesh == null) continue;
          Point3d[] v_points = mesh.Vertices.ToPoint3dArray();
          foreach (MeshFace face in mesh.Faces)
          {
            // The owner is the shape's index, so every triangle of one solid shares an owner for
            // the crosscut's span pairing.
            soup.Add(v_points[face.A], v_points[face.B], v_points[face.C], k);
            // A quad splits along the A to C diagonal into triangles ABC and ACD.
            if (face.IsQuad) soup.Add(v_points[face.A], v_points[face.C], v_points[face.D], k);
          }
        }
        return soup;
      }

      private void Add(Point3d a, Point3d b, Point3d c, int n_owner)
      {
        int n = Count * 9;
        Xyz[n] = a.X; Xyz[n + 1] = a.Y; Xyz[n + 2] = a.Z;
        Xyz[n + 3] = b.X; Xyz[n + 4] = b.Y; Xyz[n + 5] = b.Z;
        Xyz[n + 6] = c.X; Xyz[n + 7] = c.Y; Xyz[n + 8] = c.Z;
        Owner[Count] = n_owner;
        Count++;
        Bottom = Math.Min(Bottom, Math.Min(a.Z, Math.Min(b.Z, c.Z)));
        Top = Math.Max(Top, Math.Max(a.Z, Math.Max(b.Z, c.Z)));
      }

      private static Mesh ToMesh(GeometryBase shape, MeshRecipe recipe)
      {
        // A mesh is used as it is, whatever the recipe's tolerance.
        if (shape is Mesh mesh) return mesh;
        //SubDs mesh at the recipe's display density when it carries one, else at the level's own density
        if (shape is SubD subD)
        {
          int density = recipe.SubDParameters != null ? (int)recipe.SubDParameters.DisplayDensity(subD) : recipe.SubDDensity;
          // Density is held at least 1 so a zero or negative density still yields a mesh.
          return Mesh.CreateFromSubD(subD, Math.Max(1, density));
        }
        Brep brep = shape as Brep;
        if (brep == null)
        {
          if (shape is Extrusion extrusion) brep = extrusion.ToBrep();
          else if (shape is Surface surface) brep = Brep.CreateFromSurface(surface);
        }
        if (brep == null) return null;

        Mesh[] v_meshes = Mesh.CreateFromBrep(brep, recipe.Parameters);
        if (v_meshes == null || v_meshes.Length == 0) return null;
        Mesh merged = new Mesh();
        // A brep meshes face by face; appending gives one mesh per shape so all its triangles
        // share one owner.
        merged.Append(v_meshes);
        return merged;
      }
    }

    /// <summary>The layering: each step's slab from the bottom up, its middle, and its thickness.</summary>
    private class Layers
    {
      public double[] Middle;
      public double[] Thickness;
      public int Count => Middle.Length;

      public static Layers Of(Soup soup, double f_step)
      {
        double f_height = soup.Top - soup.Bottom;
        // The same counting with allowance as LayerCount, so the two agree on layer numbers for
        // the same height and step.
        int n_full = (int)Math.Floor(f_height / f_step + 1e-9);
        double f_remainder = f_height - n_full * f_step;
        bool b_partial = f_remainder > f_height * 1e-9;
        int n_layers = Math.Max(1, n_full + (b_partial ? 1 : 0));

        Layers layers = new Layers { Middle = new double[n_layers], Thickness = new double[n_layers] };
        for (int k = 0; k < n_layers; k++)
        {
          bool b_partial_layer = b_partial && k == n_full;
          // A soup thinner than one step becomes a single layer of its full height; otherwise only
          // the last layer takes the remainder.
          double f_thickness = n_full == 0 ? f_height : b_partial_layer ? f_remainder : f_step;
          // Example: bottom 0, step 0.5, height 1.2 gives middles 0.25, 0.75 and 1.1, with
          // thicknesses 0.5, 0.5 and 0.2.
          layers.Middle[k] = soup.Bottom + k * f_step + f_thickness / 2;
          layers.Thickness[k] = f_thickness;
        }
        return layers;
      }

      /// <remarks>Each triangle joins the layers whose middle lies from its lowest z up to and
      /// including its highest z: only those middles can cut it.</remarks>
      public List<int>[] Members(Soup soup)
      {
        List<int>[] members = new List<int>[Count];
        for (int k = 0; k < Count; k++) members[k] = new List<int>();

        for (int tri = 0; tri < soup.Count; tri++)
        {
          int i = tri * 9;
          double z0 = soup.Xyz[i + 2], z1 = soup.Xyz[i + 5], z2 = soup.Xyz[i + 8];
          double f_low = Math.Min(z0, Math.Min(z1, z2)), f_high = Math.Max(z0, Math.Max(z1, z2));
          // Middle is ascending, so a binary search finds the first middle at or above the
          // triangle's lowest z; the complement gives the insertion point when there is no exact
          // match.
          int first = Array.BinarySearch(Middle, f_low);
          if (first < 0) first = ~first;
          for (; first < Count; first++) //every layer whose middle is at or below the triangle's top
          {
            if (Middle[first] > f_high) break;
            members[first].Add(tri);
          }
        }
        return members;
      }
    }

    /// <summary>The crosscut at one plane: its area, with overlapping solids counted once.</summary>
    private static class Section
    {
      public static double Area(Soup soup, List<int> v_triangles, double z)
      {
        //Every triangle cut by the plane leaves one segment of its solid's outline. The plane is
        //scanned in bands between the segments' end Y's: within a band no segment starts or ends,
        //so the crossers at the band's middle give the covered width exactly, and width times the
        //band's height is its share of the area.

        List<Segment> v_segments = new List<Segment>(v_triangles.Count);
        foreach (int tri in v_triangles)
        {
          if (Cut(soup, tri, z, out Segment segment)) v_segments.Add(segment);
        }
        if (v_segments.Count == 0) return 0;

        //the sorted end Y's of all segments carve the axis into bands in which the active set
        //cannot change
        double[] v_boundaries = new double[v_segments.Count * 2];
        for (int k = 0; k < v_segments.Count; k++)
        {
          v_boundaries[2 * k] = v_segments[k].Y0;
          v_boundaries[2 * k + 1] = v_segments[k].Y1;
        }
        Array.Sort(v_boundaries);

        v_segments.Sort((one, other) => one.Y0.CompareTo(other.Y0));
        List<int> v_active = new List<int>();
        List<Crossing> v_crossings = new List<Crossing>(); //one band's crossers; reused all layer
        List<KeyValuePair<double, double>> v_spans = new List<KeyValuePair<double, double>>();

        int next = 0;
        double f_area = 0;
        for (int i = 0; i + 1 < v_boundaries.Length; i++)
        {
          double f_y0 = v_boundaries[i], f_y1 = v_boundaries[i + 1];
          // Sorted boundaries can repeat; a zero-height band adds no area and is skipped.
          if (f_y1 <= f_y0) continue; //endpoint shared by adjacent segments: a zero-height band
          double f_ky = (f_y0 + f_y1) / 2; //strictly between them, so every active segment covers it

          while (next < v_segments.Count && v_segments[next].Y0 <= f_ky) v_active.Add(next++);
          // Removal swaps in the last entry, so the active order is lost; crossings are sorted
          // again below.
          for (int k = v_active.Count - 1; k >= 0; k--)
            if (v_segments[v_active[k]].Y1 <= f_ky)
            {
              v_active[k] = v_active[v_active.Count - 1];
              v_active.RemoveAt(v_active.Count - 1);
            }
          // A closed outline crosses a band an even number of times, so fewer than two crossers
          // cover no width.
          if (v_active.Count < 2) continue;

          v_crossings.Clear();
          foreach (int k in v_active) v_crossings.Add(new Crossing { Owner = v_segments[k].Owner, X = v_segments[k].XAt(f_ky) });
          v_crossings.Sort();
          f_area += Covered(v_crossings, v_spans) * (f_y1 - f_y0);
        }
        return f_area;
      }

      /// <summary>One band's crossers, ordered by owner and then x: each owner's own crossers are paired
      /// into spans, then the spans are merged, so overlapping solids are counted once.</summary>
      private static double Covered(List<Crossing> v_crossings, List<KeyValuePair<double, double>> v_spans)
      {
        //spans are split by ownership first: pairing the crossers by position alone would join two solids' facing
        //sides into one span wherever they overlap or butt edge to edge
        v_spans.Clear();
        for (int p = 0; p < v_crossings.Count;)
        {
          int q = p;
          while (q < v_crossings.Count && v_crossings[q].Owner == v_crossings[p].Owner) q++;
          // Within one owner the sorted crossers pair up as in, out, in, out; an odd one left over
          // is dropped.
          for (int k = p; k + 1 < q; k += 2)
            v_spans.Add(new KeyValuePair<double, double>(v_crossings[k].X, v_crossings[k + 1].X));
          p = q;
        }
        if (v_spans.Count == 0) return 0;

        v_spans.Sort((one, other) => one.Key.CompareTo(other.Key));
        double f_measured = 0;
        double f_start = v_spans[0].Key, f_finish = v_spans[0].Value;
        for (int i = 1; i < v_spans.Count; i++)
        {
          // A span starting past the current run's end closes that run; a touching or overlapping
          // one extends it, so shared width counts once.
          if (v_spans[i].Key > f_finish)
          {
            f_measured += f_finish - f_start;
            f_start = v_spans[i].Key;
            f_finish = v_spans[i].Value;
          }
          else if (v_spans[i].Value > f_finish) f_finish = v_spans[i].Value;
        }
        return f_measured + (f_finish - f_start);
      }

      private struct Segment
      {
        public double X0, Y0, X1, Y1;
        public int Owner;
        /// <summary>
        /// Never called on a horizontal segment: Cut drops any segment whose two Y's are equal.
        /// </summary>
        public double XAt(double y) => X0 + (X1 - X0) * (y - Y0) / (Y1 - Y0);
      }

      private struct Crossing : IComparable<Crossing>
      {
        public int Owner;
        public double X;
        public int CompareTo(Crossing other)
        {
          int comparison = Owner.CompareTo(other.Owner);
          if (comparison != 0) return comparison;
          return X.CompareTo(other.X);
        }
      }

      /// <summary>One triangle's cut: its segment in the plane, the lower Y first, and which solid owns it.</summary>
      /// <remarks>A vertex at or above the plane counts as above. The vertex alone on its side is joined to
      /// the other two; when both meeting points have the same Y, the triangle leaves no segment.</remarks>
      private static bool Cut(Soup soup, int n_tri, double z, out Segment segment)
      {
        segment = default;
        int i = n_tri * 9;
        double[] v = soup.Xyz;
        // A vertex exactly on the plane counts as above, so each vertex falls on exactly one side.
        bool above0 = v[i + 2] >= z, above1 = v[i + 5] >= z, above2 = v[i + 8] >= z;
        if (above0 == above1 && above1 == above2) return false;

        int p, q, r;
        // p is the vertex alone on its side; q and r are the pair on the other side.
        if (above0 != above1 && above0 != above2) { p = 0; q = 1; r = 2; }
        else if (above1 != above0 && above1 != above2) { p = 1; q = 0; r = 2; }
        else { p = 2; q = 0; r = 1; }

        Meet(v, i + p * 3, i + q * 3, z, out double x0, out double y0);
        Meet(v, i + p * 3, i + r * 3, z, out double x1, out double y1);
        if (y0 == y1) return false; //nothing strictly between them

        segment = y0 < y1
          ? new Segment { X0 = x0, Y0 = y0, X1 = x1, Y1 = y1, Owner = soup.Owner[n_tri] }
          : new Segment { X0 = x1, Y0 = y1, X1 = x0, Y1 = y0, Owner = soup.Owner[n_tri] };
        return true;
      }

      /// <remarks>Where the edge between two vertices meets the plane, always interpolated from the same
      /// end, so two triangles sharing an edge get the very same point.</remarks>
      private static void Meet(double[] v, int n_p, int n_q, double z, out double x, out double y)
      {
        // Ordering the ends makes the interpolation independent of which triangle asks, so shared
        // edges meet at the same point and outlines close.
        if (Before(v, n_q, n_p)) 
        {
          int n_swap = n_p;
          n_p = n_q;
          n_q = n_swap;
        }
        // The ends lie on opposite sides, so their z values differ and the divisor is never zero.
        double f_weight = (z - v[n_p + 2]) / (v[n_q + 2] - v[n_p + 2]);
        x = v[n_p] + (v[n_q] - v[n_p]) * f_weight;
        y = v[n_p + 1] + (v[n_q + 1] - v[n_p + 1]) * f_weight;
      }

      /// <remarks>Orders two vertices by z, then x, then y.</remarks>
      private static bool Before(double[] v, int n_p, int n_q)
      {
        if (v[n_p + 2] != v[n_q + 2]) return v[n_p + 2] < v[n_q + 2];
        if (v[n_p] != v[n_q]) return v[n_p] < v[n_q];
        return v[n_p + 1] < v[n_q + 1];
      }
    }
  }
}
